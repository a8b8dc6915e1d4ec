/// <summary>
/// Boxes an arbitrary object and casts it back to the requested type on read.
/// </summary>
public class EventData
{
    private object data;
    public EventData(object data)
    {
        this.data = data;
    }

    public DataType GetData<DataType>()
    {
        return (DataType)data;
    }
}
