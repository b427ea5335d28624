using System;
using System.Reflection;
using System.Windows.Forms;

namespace GARTETRO
{
    /// <summary>
    /// Shows the program's name, version, copyright, company and description, as read from the
    /// attributes of the running assembly.
    /// </summary>
    public partial class AboutBox : Form
    {
        public AboutBox()
        {
            // Must run first: the labels are created here, and setting their Text before would
            // throw.
            InitializeComponent();
            this.Text = String.Format("About {0}", AssemblyTitle);
            this.labelProductName.Text = AssemblyProduct;
            this.labelVersion.Text = String.Format("Version {0}", AssemblyVersion);
            this.labelCopyright.Text = AssemblyCopyright;
            this.labelCompanyName.Text = AssemblyCompany;
            this.textBoxDescription.Text = AssemblyDescription;
        }

        #region Assembly attribute accessors

        /// <summary>
        /// The title attribute, or the file name of the assembly when it has none.
        /// </summary>
        public string AssemblyTitle
        {
            get
            {
                AssemblyTitleAttribute attribute = GetAttribute<AssemblyTitleAttribute>();
                // An empty title counts as missing.
                if (attribute != null && !String.IsNullOrEmpty(attribute.Title))
                {
                    return attribute.Title;
                }
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public string AssemblyDescription
        {
            get
            {
                AssemblyDescriptionAttribute attribute = GetAttribute<AssemblyDescriptionAttribute>();
                // A missing attribute shows as empty text, not as an error.
                return (attribute != null) ? attribute.Description : "";
            }
        }

        public string AssemblyProduct
        {
            get
            {
                AssemblyProductAttribute attribute = GetAttribute<AssemblyProductAttribute>();
                return (attribute != null) ? attribute.Product : "";
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                AssemblyCopyrightAttribute attribute = GetAttribute<AssemblyCopyrightAttribute>();
                return (attribute != null) ? attribute.Copyright : "";
            }
        }

        public string AssemblyCompany
        {
            get
            {
                AssemblyCompanyAttribute attribute = GetAttribute<AssemblyCompanyAttribute>();
                return (attribute != null) ? attribute.Company : "";
            }
        }

        private static T GetAttribute<T>() where T : Attribute
        {
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(T), false);
            // Only the first match is used. These attributes allow one per assembly.
            return (attributes.Length > 0) ? attributes[0] as T : null;
        }

        #endregion
    }
}
