namespace SolvoRix.Properties
{
    /// <summary>
    /// Strongly typed access to the images in Resources.resx (blank placeholders).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("SolvoRix.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap HomeHS { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("HomeHS"); } }
        internal static global::System.Drawing.Bitmap DeleteHS { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("DeleteHS"); } }
        internal static global::System.Drawing.Bitmap btn_play { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("btn_play"); } }
        internal static global::System.Drawing.Bitmap btn_pause { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("btn_pause"); } }
        internal static global::System.Drawing.Bitmap btn_next { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("btn_next"); } }
        internal static global::System.Drawing.Bitmap Bar { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Bar"); } }
    }
}
