namespace $RootNamespace$
{
    /// <summary>
    /// Receives the notifications of a $SubjectName$.
    /// </summary>
    public interface IObserver
    {
        void Update($SubjectName$ subject);
    }
}
