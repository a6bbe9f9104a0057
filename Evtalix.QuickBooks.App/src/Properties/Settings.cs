namespace Evtalix.QuickBooks.App.Properties
{
    /// <summary>
    /// Settings are loaded and saved from the task pool as well as from the UI thread; the
    /// store behind them is not safe for that, so every read, write and save takes one lock.
    /// </summary>
    internal sealed partial class Settings
    {
        private static readonly object StoreLock = new object();

        public override object this[string propertyName]
        {
            get { lock (StoreLock) { return base[propertyName]; } }
            set { lock (StoreLock) { base[propertyName] = value; } }
        }

        public override void Save()
        {
            lock (StoreLock) { base.Save(); }
        }
    }
}
