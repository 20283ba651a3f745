namespace QueryStack
{
    /// <summary>
    /// A query that QueryStack runs in its turn.
    /// </summary>
    public interface IQuery
    {
        bool IsComplete { get; }
        void execute();
        void abort();
        void terminate();
    }
}
