namespace QuavaNex.VisualStudio.CATNewBase
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class CATNewBase_nls
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal CATNewBase_nls()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    var manager = new System.Resources.ResourceManager("QuavaNex.VisualStudio.CATNewBase.CATNewBase_nls", typeof(CATNewBase_nls).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string __3DS___NewData
        {
            get { return ResourceManager.GetString("__3DS___NewData", resourceCulture); }
        }

        internal static string DoesnTExistDoYouWantToCreateIt
        {
            get { return ResourceManager.GetString("DoesnTExistDoYouWantToCreateIt", resourceCulture); }
        }

        internal static string DSNewData
        {
            get { return ResourceManager.GetString("DSNewData", resourceCulture); }
        }

        internal static string NewItem
        {
            get { return ResourceManager.GetString("NewItem", resourceCulture); }
        }
    }
}
