/// <summary>
/// Something drawn in the order given by its render index.
/// </summary>
public interface IVectrosityRenderable
{
	int GetRenderIndex();
	void Draw();
}
