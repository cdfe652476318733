// Stand-in for VEE's tool windows (Agilent.Vee.Ide.ToolWindows): their ids, and the window manager's collection of them.
using System.Collections.Generic;

namespace Agilent.Vee.Ide.ToolWindows
{
    public enum ToolWindowId
    {
        FindResultsWindow,
        FunctionAndObjectBrowserWindow,
        InstrumentManagerWindow
    }

    public interface IToolWindow
    {
        bool Active { get; }
        void Activate();
    }

    public class ToolWindow : IToolWindow
    {
        public ToolWindow(ToolWindowId id)
        {
            Id = id;
        }
        public ToolWindowId Id { get; }
        public bool Active { get; set; }
        public void Activate() => Active = true;
    }

    // The indexer answers null for a window not created.
    public class ToolWindowCollection
    {
        private readonly Dictionary<ToolWindowId, ToolWindow> windows = new Dictionary<ToolWindowId, ToolWindow>();
        public bool Contains(ToolWindowId id) => windows.ContainsKey(id);
        public IToolWindow this[ToolWindowId id] => windows.TryGetValue(id, out ToolWindow window) ? window : null;
        public ToolWindow Add(ToolWindowId id)
        {
            if (!windows.TryGetValue(id, out ToolWindow window))
            {
                windows[id] = window = new ToolWindow(id);
            }
            return window;
        }
    }
}
