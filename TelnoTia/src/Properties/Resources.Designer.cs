namespace TelnoTia.Properties
{
    /// <summary>
    /// Strings of the console program, read from Properties/Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("TelnoTia.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// Message of a second start while a console is running (its caption is the mutex name).
        /// </summary>
        internal static string String20
        {
            get { return ResourceManager.GetString("String20"); }
        }
    }
}
