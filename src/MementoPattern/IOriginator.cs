namespace MementoPattern
{
    /// <summary>
    /// An object whose state the CareTaker records and reverts, one Memento per record.
    /// </summary>
    public interface IOriginator
    {
        void OriginatorUpdate();
        Memento RecordMemento();
        void RevertToMemento(Memento memento);
    }
}
