namespace OutlookPlugin.Properties
{
    using System.Drawing;

    /// <summary>
    /// The ribbon images, embedded in the assembly: cloud for the lanveRia brand, q for the other.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap cloud
        {
            get { return Load("cloud.png"); }
        }

        internal static Bitmap q
        {
            get { return Load("q.png"); }
        }

        private static Bitmap Load(string name)
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("OutlookPlugin.Resources." + name));
        }
    }
}
