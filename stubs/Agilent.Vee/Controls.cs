// Stand-in for VEE's hosted WinForms controls (Agilent.Vee.UIControls), its property grid and its .NET event sink.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using Agilent.Vee.Services;
using Agilent.Vee.Win32Interop;

namespace Agilent.Vee.UIControls
{
    public class DotNetComboBox : ComboBox
    {
        public DotNetComboBox(IntPtr viewId, IntPtr parentHandle, int x, int y, int width, int height)
        {
            ViewId = viewId;
            ParentHandle = parentHandle;
            SetBounds(x, y, width, height);
        }

        public IntPtr ViewId { get; }
        public IntPtr ParentHandle { get; }
    }

    public class DotNetTextBox : RichTextBox
    {
        private Graphics formatGraphics;

        public DotNetTextBox(IntPtr viewId, IntPtr parentHandle, int x, int y, int width, int height,
            bool showHScrollBar, bool textOnly, bool isModal, bool ignoreInput)
        {
            TextOnly = textOnly;
            ScrollBars = showHScrollBar ? RichTextBoxScrollBars.Both : RichTextBoxScrollBars.Vertical;
            SetBounds(x, y, width, height);
        }

        public bool TextOnly { get; }
        public bool IsOldStyle { get; set; }
        public string VeeModel { get; private set; }
        public string RenderedText { get; private set; }

        // Keeps what the VEE object would save: the plain text, or the RTF for a rich text box.
        public void UpdateVEEModel()
        {
            VeeModel = TextOnly ? Text : Rtf;
        }

        // Draws characters start..end into the rectangle on the device context; returns the end position.
        public int FormatRange(RECT rect, IntPtr hdc, int start, int end)
        {
            FormatRangeDone();
            RenderedText = Text.Substring(start, Math.Min(end, Text.Length) - start);
            formatGraphics = Graphics.FromHdc(hdc);
            using (var brush = new SolidBrush(ForeColor))
            {
                formatGraphics.DrawString(RenderedText, Font, brush, RectangleF.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom));
            }
            return start + RenderedText.Length;
        }

        public void FormatRangeDone()
        {
            formatGraphics?.Dispose();
            formatGraphics = null;
        }
    }

    public class DotNetListView : ListBox
    {
        // A fixed 16-colour palette stands in for VEE's colour table; colour indices wrap around it.
        private static readonly Color[] Palette =
        {
            Color.Black, Color.White, Color.Red, Color.Green, Color.Blue, Color.Yellow, Color.Magenta, Color.Cyan,
            Color.Gray, Color.LightGray, Color.DarkRed, Color.DarkGreen, Color.DarkBlue, Color.Olive, Color.Purple, Color.Teal
        };
        private int[] colorIndices = { 1, 0, 12, 1, 5, 0 };

        public DotNetListView(IntPtr viewId, IntPtr parentHandle, int x, int y, int width, int height, bool showHScrollBar)
        {
            SelectionMode = SelectionMode.MultiExtended;
            HorizontalScrollbar = showHScrollBar;
            SetBounds(x, y, width, height);
            BuildColors();
        }

        public bool ReadOnly { get; set; }
        public int DefaultItemIndex { get; set; } = -1;
        public int LastHighlightItem { get; private set; } = -1;
        public Color HighlightBackColor { get; private set; }
        public Color HighlightForeColor { get; private set; }
        public Color RunBackColor { get; private set; }
        public Color RunForeColor { get; private set; }

        public void InsertItemAtPos(int index, string text) => Items.Insert(index, text);
        public void DeleteItemAtIndex(int index) => Items.RemoveAt(index);
        public void EditItemContent(int index, string text) => Items[index] = text;
        public string GetItemTextAt(int index) => GetItemText(Items[index]);
        public bool IsMultiSelected() => SelectedIndices.Count > 1;
        public void SetFocusToSelf() => Focus();
        public void MoveToTopLine() => HighlightAtLine(0);
        public void MoveToNextLine() => HighlightAtLine(Math.Min(SelectedIndex + 1, Items.Count - 1));
        public void MoveToPreLine() => HighlightAtLine(Math.Max(SelectedIndex - 1, 0));

        // Selects only the given line (none when it is out of range).
        public void HighlightAtLine(int index)
        {
            ClearSelected();
            LastHighlightItem = index >= 0 && index < Items.Count ? index : -1;
            if (LastHighlightItem >= 0)
            {
                SetSelected(index, true);
            }
        }

        public void UpdateColors(int backColor, int foreColor, int highlightBackColor, int highlightForeColor, int runBackColor, int runForeColor)
        {
            colorIndices = new[] { backColor, foreColor, highlightBackColor, highlightForeColor, runBackColor, runForeColor };
            BuildColors();
        }

        // Applies the colour indices; a read-only list keeps the system's control background.
        public void BuildColors()
        {
            Color[] c = colorIndices.Select(i => Palette[Math.Abs(i) % Palette.Length]).ToArray();
            BackColor = ReadOnly ? SystemColors.Control : c[0];
            ForeColor = c[1];
            HighlightBackColor = c[2];
            HighlightForeColor = c[3];
            RunBackColor = c[4];
            RunForeColor = c[5];
        }

        public Bitmap RenderToBitmap()
        {
            var bitmap = new Bitmap(Math.Max(Width, 1), Math.Max(Height, 1));
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(BackColor);
                for (int i = Math.Max(TopIndex, 0), y = 0; i < Items.Count && y < Height; i++, y += ItemHeight)
                {
                    DrawLine(g, i, new Rectangle(0, y, Width, ItemHeight));
                }
            }
            return bitmap;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                DrawLine(e.Graphics, e.Index, e.Bounds);
            }
        }

        private void DrawLine(Graphics g, int index, Rectangle bounds)
        {
            bool selected = SelectedIndices.Contains(index);
            using (var back = new SolidBrush(selected ? HighlightBackColor : BackColor))
            using (var fore = new SolidBrush(selected ? HighlightForeColor : ForeColor))
            {
                g.FillRectangle(back, bounds);
                g.DrawString(GetItemText(Items[index]), Font, fore, bounds.Location);
            }
        }
    }

    public class DotNetFormulaBox : SyntaxEditor
    {
        public DotNetFormulaBox(IntPtr viewId, IntPtr parentHandle, int x, int y, int width, int height,
            bool showHScrollBar, bool textOnly, bool isModal, bool ignoreInput)
        {
            TextOnly = textOnly;
            ScrollBarType = showHScrollBar ? ScrollBarType.Both : ScrollBarType.Vertical;
            SetBounds(x, y, width, height);
        }

        public bool TextOnly { get; }
    }

    public class DotNetScpiEditBox : SyntaxEditor
    {
        public DotNetScpiEditBox(IntPtr parentHandle, int x, int y, int width, int height)
        {
            ParentHandle = parentHandle;
            SetBounds(x, y, width, height);
        }

        public IntPtr ParentHandle { get; }
        public string ScpiXmlFileName { get; set; }

        public void SelectedAllText() => SelectAll();
    }

    public class DotNetXyTraceEditor : Form
    {
        public DotNetXyTraceEditor(IntPtr trace, IntPtr xyDisplay)
        {
            Trace = trace;
            XyDisplay = xyDisplay;
            Text = $"Trace 0x{trace.ToInt64():X} of XY display 0x{xyDisplay.ToInt64():X}";
        }

        public IntPtr Trace { get; }
        public IntPtr XyDisplay { get; }
    }

    // Event sink for a .NET object's events. The object is behind ObjectHandle (a GCHandle); while connected, each handler
    // name that names one of its public events is subscribed (other names are skipped). A firing, which VEE's engine would
    // hear, is recorded in Calls (the event's name; the variable name and the event's arguments) and raised as Fired.
    public class DotNetEvent : CallRecorder, IDisposable
    {
        readonly Dictionary<string, Delegate> subscribed = new Dictionary<string, Delegate>();

        public DotNetEvent(string varName, IntPtr nportId, IntPtr assemTypeInfo, IntPtr objectHandle, int handlerCount, string[] handlerNames)
        {
            NPortId = nportId;
            AssemTypeInfo = assemTypeInfo;
            ObjectHandle = objectHandle;
            AddEventHandlers(varName, handlerCount, handlerNames);
        }

        public string VarName { get; private set; }
        public IntPtr NPortId { get; }
        public IntPtr AssemTypeInfo { get; }
        public IntPtr ObjectHandle { get; }
        public List<string> HandlerNames { get; } = new List<string>();
        public bool Connected { get; private set; }
        public bool Disposed { get; private set; }
        public event EventHandler<ServiceCall> Fired;

        object Source => GCHandle.FromIntPtr(ObjectHandle).Target;

        public void Connect()
        {
            Connected = true;
            HandlerNames.ForEach(Subscribe);
        }

        public void Disconnect(string handlerName)
        {
            HandlerNames.Remove(handlerName);
            Unsubscribe(handlerName);
        }

        public void AddEventHandlers(string varName, int handlerCount, string[] handlerNames)
        {
            VarName = varName;
            HandlerNames.AddRange(handlerNames.Take(handlerCount));
            if (Connected)
            {
                Connect();
            }
        }

        // A handler of the event's own delegate type that passes its arguments on to OnFired.
        void Subscribe(string name)
        {
            EventInfo info = Source.GetType().GetEvent(name);
            if (info == null || subscribed.ContainsKey(name))
            {
                return;
            }
            ParameterExpression[] parameters = info.EventHandlerType.GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression call = Expression.Call(Expression.Constant(this), ((Action<string, object[]>)OnFired).Method, Expression.Constant(name),
                Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
            Delegate handler = Expression.Lambda(info.EventHandlerType, call, parameters).Compile();
            info.AddEventHandler(Source, handler);
            subscribed[name] = handler;
        }

        void Unsubscribe(string name)
        {
            if (subscribed.TryGetValue(name, out Delegate handler))
            {
                Source.GetType().GetEvent(name).RemoveEventHandler(Source, handler);
                subscribed.Remove(name);
            }
        }

        void OnFired(string eventName, object[] args) => Record(Fired, new object[] { VarName, args }, null, eventName);

        public void Dispose()
        {
            subscribed.Keys.ToList().ForEach(Unsubscribe);
            Connected = false;
            Disposed = true;
        }
    }
}

namespace Agilent.Vee.ObjectProperties
{
    public class VeePropertyGrid : PropertyGrid
    {
        public VeePropertyGrid(IntPtr siteView)
        {
            SiteView = siteView;
        }

        public IntPtr SiteView { get; }
    }

    public class VeePropertyProxy
    {
        public VeePropertyProxy(IntPtr carrier)
        {
            Carrier = carrier;
        }

        public IntPtr Carrier { get; }
    }
}
