namespace Solbetec.LDRConfigurator.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Solbetec.LDRConfigurator.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>The licence agreement (RTF).</summary>
        internal static string SOS_Licence
        {
            get { return ResourceManager.GetString("SOS_Licence"); }
        }
    }
}
