/// <summary>
/// A pooled item, notified when taken from and returned to its pool.
/// </summary>
public interface IPoolable<ItemType>
{	
	void OnGet();
	void OnReturn();
	
	ItemType Item{get;}
}
