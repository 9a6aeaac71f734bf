// Stand-in for the Microsoft.AspNet.Web.Optimization package (System.Web.Optimization), which no package
// registry serves here. Only the members that the site calls: bundles are named lists of script paths.
using System.Collections.Generic;

namespace System.Web.Optimization
{
    public class Bundle
    {
        public Bundle(string virtualPath)
        {
        }

        public List<string> Files { get; } = new List<string>();

        public Bundle Include(params string[] virtualPaths)
        {
            Files.AddRange(virtualPaths);
            return this;
        }
    }

    public class ScriptBundle : Bundle
    {
        public ScriptBundle(string virtualPath) : base(virtualPath)
        {
        }
    }

    public class BundleCollection : List<Bundle>
    {
    }

    public static class BundleTable
    {
        public static BundleCollection Bundles { get; } = new BundleCollection();
    }
}
