using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace ScriptManager
{
	internal static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Form1());
		}

        /// <summary>
        /// Runs pending finalizers before the process ends. Environment.Exit stops at once with
        /// code 0, so no code after a call from the constructor or Load event runs.
        /// </summary>
        public static void ExitApplication()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Application.Exit();
            Environment.Exit(0);
        }

        /// <summary>
        /// Load language specific resources that would normally be loaded in the program's constructor
        /// after the Culture has been set but before the new culture is actually used.
        /// </summary>
        /// <param name="formTarget">The form object for which to load the localized resources</param>
        /// <param name="formType">The resource type, which is the same as the form class</param>
        /// <param name="strCulture">The culture name to load the resources for</param>
        public static void LoadLocalizedResources(System.Windows.Forms.Form formTarget, System.Type formType, string strCulture)
        {
            // This must precede ApplyResources, which reads the current UI culture.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(strCulture);
            ComponentResourceManager resources = new ComponentResourceManager(formType);
            resources.ApplyResources(formTarget, "$this");
            // Controls inside panels are added to the list as their parents are reached, so every
            // control of the form gets the new culture.
            System.Collections.Generic.List<Control> controls = new System.Collections.Generic.List<Control>();
            foreach (Control control in formTarget.Controls) controls.Add(control);
            for (int i = 0; i < controls.Count; i++)
            {
                resources.ApplyResources(controls[i], controls[i].Name);
                foreach (Control child in controls[i].Controls) controls.Add(child);
            }
        }
	}
}
