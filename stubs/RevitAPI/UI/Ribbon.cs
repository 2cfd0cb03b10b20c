// The Revit stand-in: ribbon panels and items, contextual help, task dialogs and dockable panes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string name) { Name = name; }

        public string Name { get; }
        public string Title { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            var item = RibbonItem.From(itemData);
            _items.Add(item);
            return item;
        }

        /// <summary>
        /// Both items are added as ordinary panel items here. Revit stacks them in one column.
        /// </summary>
        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2) =>
            new List<RibbonItem> { AddItem(item1), AddItem(item2) };

        /// <summary>
        /// Adds nothing in this stub, so GetItems shows no separator. Revit draws a separator
        /// between the items.
        /// </summary>
        public void AddSeparator() { }

        public IList<RibbonItem> GetItems() => _items.ToList();
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }

        public string Name { get; }
        public string ToolTip { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name) { Text = text; }

        public string Text { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public class TextBoxData : RibbonItemData
    {
        public TextBoxData(string name) : base(name) { }

        public ImageSource Image { get; set; }
    }

    public abstract class RibbonItem
    {
        private ContextualHelp _help;

        protected RibbonItem(string name) { Name = name; }

        public string Name { get; }
        public string ToolTip { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;

        public void SetContextualHelp(ContextualHelp contextualHelp) => _help = contextualHelp;
        public ContextualHelp GetContextualHelp() => _help;

        internal static RibbonItem From(RibbonItemData data)
        {
            switch (data)
            {
                case PushButtonData push: return new PushButton(push);
                case PulldownButtonData pulldown: return new PulldownButton(pulldown);
                // TextBoxData, and any other data besides push and pulldown buttons, throws in
                // this stub. Revit adds such items to the panel.
                default: throw new ArgumentException("This kind of ribbon item is not supported.");
            }
        }
    }

    public abstract class RibbonButton : RibbonItem
    {
        protected RibbonButton(ButtonData data) : base(data.Name)
        {
            // Only the tooltip is copied from the data here. Revit also takes the button's text
            // and images.
            ToolTip = data.ToolTip;
        }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    /// <summary>Keeps the assembly and class of the command it runs.</summary>
    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data) : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class PulldownButton : RibbonButton
    {
        private readonly List<PushButton> _buttons = new List<PushButton>();

        internal PulldownButton(PulldownButtonData data) : base(data) { }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var button = new PushButton(buttonData);
            _buttons.Add(button);
            return button;
        }

        /// <summary>
        /// Adds nothing in this stub. Revit draws a separator between the pulldown's buttons.
        /// </summary>
        public void AddSeparator() { }

        public IList<PushButton> GetItems() => _buttons.ToList();
    }

    public enum ContextualHelpType { Url, ChmFile, ContextId }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; }
        public string HelpPath { get; }
    }

    public enum TaskDialogIcon { TaskDialogIconNone, TaskDialogIconWarning, TaskDialogIconError, TaskDialogIconInformation, TaskDialogIconShield }

    [Flags]
    public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8 }

    /// <summary>
    /// Writes what it shows to the console and to Shown; answers with its default button unless
    /// the host set NextAnswer.
    /// </summary>
    public class TaskDialog
    {
        public TaskDialog(string title) { Title = title; }

        public static List<TaskDialog> Shown { get; } = new List<TaskDialog>();
        public static TaskDialogResult? NextAnswer { get; set; }

        public string Title { get; set; }
        public bool TitleAutoPrefix { get; set; } = true;
        public TaskDialogIcon MainIcon { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }
        public TaskDialogResult DefaultButton { get; set; }
        public string MainInstruction { get; set; } = "";
        public string MainContent { get; set; } = "";
        public string ExpandedContent { get; set; } = "";

        public TaskDialogResult Show()
        {
            Console.WriteLine($"[TaskDialog] {Title}: {MainInstruction} {MainContent} {ExpandedContent}".TrimEnd());
            lock (Shown) Shown.Add(this);
            var answer = NextAnswer ?? DefaultButton;
            NextAnswer = null;
            return answer;
        }
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid guid) { Guid = guid; }

        public Guid Guid { get; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public class DockablePaneProviderData
    {
        public FrameworkElement FrameworkElement { get; set; }
    }

    /// <summary>Asks its provider for its content the first time it is shown.</summary>
    public class DockablePane
    {
        private readonly IDockablePaneProvider _provider;
        private DockablePaneProviderData _data;
        private bool _shown;

        internal DockablePane(IDockablePaneProvider provider)
        {
            _provider = provider;
        }

        public void Show()
        {
            if (_data == null)
            {
                _data = new DockablePaneProviderData();
                _provider.SetupDockablePane(_data);
            }
            _shown = true;
        }

        public void Hide() => _shown = false;

        public bool IsShown() => _shown;
    }
}
