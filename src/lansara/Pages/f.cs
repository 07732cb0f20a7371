namespace lansara.Pages
{
    /// <summary>
    /// Holds one value, read back through benf.
    /// </summary>
    class f<T>
    {
        public T benf { get; }

        public f(T benf)
        {
            this.benf = benf;
        }
    }
}
