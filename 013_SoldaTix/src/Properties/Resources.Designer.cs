namespace SoldaTix.Properties
{
    /// <summary>
    /// Strongly typed access to the localized strings of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("SoldaTix.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Confirm
        {
            get { return ResourceManager.GetString("Confirm", resourceCulture); }
        }

        internal static string Milliliters
        {
            get { return ResourceManager.GetString("Milliliters", resourceCulture); }
        }

        internal static string Ounces
        {
            get { return ResourceManager.GetString("Ounces", resourceCulture); }
        }
    }
}
