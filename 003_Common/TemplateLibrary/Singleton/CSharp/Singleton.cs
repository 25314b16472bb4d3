namespace $RootNamespace$
{
    /// <summary>
    /// Ensures a class has only one instance and provides a global point of access to it.
    /// </summary>
    public sealed class $ClassName$
    {
        private static readonly $ClassName$ _instance = new $ClassName$();

        private $ClassName$()
        {
        }

        public static $ClassName$ Instance
        {
            get { return _instance; }
        }
    }
}
