// The host example: does Revit's part, on the Revit stand-in, and no more. It loads the add-in
// named by GarnonexSpec.addin, starts it, opens a small project, selects an element, runs a ribbon
// button's command and shuts the add-in down, printing what happens. It needs WPF (Windows).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            string addinFolder = args.Length > 0 ? args[0] : AppContext.BaseDirectory;
            XElement addIn = XDocument.Load(Path.Combine(addinFolder, "GarnonexSpec.addin")).Root.Element("AddIn");
            Assembly assembly = Assembly.LoadFrom(Path.Combine(addinFolder, addIn.Element("Assembly").Value));
            var application = (IExternalApplication)assembly.CreateInstance(addIn.Element("FullClassName").Value);

            var revit = new Application("2025");
            var uiControlled = new UIControlledApplication(new ControlledApplication(revit));
            Console.WriteLine("OnStartup: " + application.OnStartup(uiControlled));
            var panels = uiControlled.GetRibbonPanels("GarnonexSpec");
            foreach (RibbonPanel panel in panels)
                Console.WriteLine($"Panel {panel.Title}: " + string.Join(", ", panel.GetItems().Select(i => i.Name)));

            var document = new Document(revit, "Sample", Path.Combine(addinFolder, "Sample.rvt"));
            var concrete = new Material(document, "Concrete");
            var wallType = new HostObjAttributes(document, "Basic Wall", "Generic 200", new Category("Walls"))
            {
                CompoundStructure = new CompoundStructure(new[] { new CompoundStructureLayer(concrete.Id) })
            };
            var wall = new HostObject(document, wallType);
            var uiApplication = new UIApplication(revit) { ActiveUIDocument = new UIDocument(document) };
            uiControlled.ControlledApplication.RaiseDocumentOpened(document);
            uiControlled.RaiseViewActivated(uiApplication, document);
            uiControlled.RaiseIdling(uiApplication);
            Console.WriteLine("Opened " + document.Title);

            uiApplication.ActiveUIDocument.Selection.SetElementIds(new[] { wall.Id });
            uiControlled.RaiseIdling(uiApplication);
            Console.WriteLine("Selected " + wall.Name);

            PushButton button = panels.SelectMany(p => p.GetItems()).OfType<PushButton>().First(b => b.Name == "ViewGarnonexPanel");
            var command = (IExternalCommand)Assembly.LoadFrom(button.AssemblyName).CreateInstance(button.ClassName);
            string message = "";
            Console.WriteLine($"{button.ClassName}: " + command.Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet()));
            uiControlled.RaiseIdling(uiApplication);

            Console.WriteLine("OnShutdown: " + application.OnShutdown(uiControlled));
            return 0;
        }
    }
}
