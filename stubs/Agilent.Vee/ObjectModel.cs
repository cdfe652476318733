// Stand-in for VEE's object model: enums, service ids, solution, project, code model, libraries, contexts, VEE objects by native pointer.
using System;
using System.Collections.Generic;
using Agilent.Vee.Services;

namespace Agilent.Vee.ObjectModel
{
    public enum ExecutionMode
    {
        BestEffort,
        BestEffortComExternalUserFunc,
        CommonExternalUserFunc,
        ComServerOnlyLocal,
        ComServerOnlyStayAlive,
        NativeComServerAway,
        NativeComServerOnlyLocal
    }

    public enum ViewMode
    {
        Detail,
        Panel
    }

    // Service ids: used only as typeof keys of ServiceManager.
    public class SApplication { }
    public class SStatusBar { }
    public class SOutputWindow { }
    public class STrackSelection { }
    public class SPropertiesWindowInternal { }
    public class SHttpServer { }
    public class SUserSettings { }
    public class SColorCodingSettings { }
    public class SMruFiles { }
    public class SMruBuiltInDotNetControls { }
    public class SMruDotNetControls { }
    public class SMruActiveXControls { }
    public class SMruWindowsInternal { }
    public class SInstrumentManagerInternal { }
    public class SCallStackWindow { }
    public class SCommandBarManager { }
    public class SModalBehavior { }
    public class SProfilerInternal { }
    public class SProgramExplorerInternal { }
    public class SLxiWebBrowserWindow { }
    public class SWatchWindowInternal { }
    public class SFOBInternal { }
    public class SFindResultsInternal { }
    public class SWindowManager { }
    public class SDebugger { }

    public interface IApplication
    {
        ISolution Solution { get; }
    }

    public interface ISolution
    {
        IProject StartupProject { get; }
    }

    public interface ISolutionInternal
    {
        IVeeObject GetVeeObjectFromPointer(IntPtr pointer);
    }

    public interface IProject
    {
        ICodeModel CodeModel { get; }
    }

    public interface IProjectInternal
    {
        void RaiseExecutionModeChangedEvent(ExecutionMode mode);
    }

    public interface ICodeModel
    {
        IUserFunctionLibrary LocalUserFunctionLibrary { get; }
    }

    public interface ICodeModelInternal
    {
        void RaiseGlobalVariableAddedEvent(string name, bool isDeclared);
        void RaiseGlobalVariableDeletedEvent(string name);
        void RaiseGlobalVariableClearedEvent(bool isDeclared);
        void RaiseLibraryLoadedEvent(IntPtr library, int libraryType);
        void RaiseLibraryDeletedEvent(IntPtr library);
        void RaiseRefreshLocalUserFunctionEvent(string name);
    }

    public interface ICodeModelGetLibraryInternal
    {
        IUserFunctionLibrary GetUserFunctionLibraryFromPointer(IntPtr library);
    }

    public interface ICodeModelGetVeeObjectInternal
    {
        IVeeObject GetVeeObjectFromPointer(IntPtr pointer);
    }

    public interface IUserFunctionLibrary
    {
    }

    public interface IUserFunctionLibraryInternal
    {
        void RaiseLocalUserFunctionAddedEvent(IntPtr userFunction);
        void RaiseLocalUserFunctionDeletedEvent(IntPtr userFunction);
        void DeleteUserFunction(IntPtr userFunction);
        void RaiseLibraryVariableAddedEvent(string name);
        void RaiseLibraryVariableDeletedEvent(string name);
    }

    public interface IVeeObject
    {
    }

    public interface IVeeObjectInternal
    {
        void DescriptionChanged();
        void PanelViewChanged();
        void OnTitleChanged();
        void PrivateAttributeChanged();
        void NPortDeviceHightlight();
    }

    public interface IContext : IVeeObject
    {
    }

    public interface IContextInternal
    {
        void RaiseNPortDeviceAddedEvent(IntPtr nport);
        void RaiseNPortDeviceDeletedEvent(IntPtr nport);
        void RaiseContextVariableAddedEvent(string name);
        void RaiseContextVariableDeletedEvent(string name);
        void RaiseContextVariableClearedEvent();
    }

    // The host sets StartupProject; VEE objects are looked up through its code model.
    public class Solution : ISolution, ISolutionInternal
    {
        public IProject StartupProject { get; set; }
        public IVeeObject GetVeeObjectFromPointer(IntPtr pointer)
        {
            return (StartupProject?.CodeModel as ICodeModelGetVeeObjectInternal)?.GetVeeObjectFromPointer(pointer);
        }
    }

    public class Project : CallRecorder, IProject, IProjectInternal
    {
        public ICodeModel CodeModel { get; set; } = new CodeModel();
        public ExecutionMode ExecutionMode { get; private set; }
        public event EventHandler<ServiceCall> ExecutionModeChanged;
        public void RaiseExecutionModeChangedEvent(ExecutionMode mode)
        {
            ExecutionMode = mode;
            Record(ExecutionModeChanged, new object[] { mode });
        }
    }

    // The host registers VEE objects and libraries under their native pointers.
    public class CodeModel : CallRecorder, ICodeModel, ICodeModelInternal, ICodeModelGetLibraryInternal, ICodeModelGetVeeObjectInternal
    {
        public IUserFunctionLibrary LocalUserFunctionLibrary { get; set; } = new UserFunctionLibrary();
        public Dictionary<IntPtr, object> Objects { get; } = new Dictionary<IntPtr, object>();
        public Dictionary<string, bool> GlobalVariables { get; } = new Dictionary<string, bool>();
        public Dictionary<IntPtr, int> LoadedLibraries { get; } = new Dictionary<IntPtr, int>();
        public event EventHandler<ServiceCall> GlobalVariableAdded, GlobalVariableDeleted, GlobalVariableCleared, LibraryLoaded, LibraryDeleted, RefreshLocalUserFunction;
        public void Register(IntPtr pointer, object veeObjectOrLibrary) => Objects[pointer] = veeObjectOrLibrary;
        public IVeeObject GetVeeObjectFromPointer(IntPtr pointer) => Find(pointer) as IVeeObject;
        public IUserFunctionLibrary GetUserFunctionLibraryFromPointer(IntPtr library) => Find(library) as IUserFunctionLibrary;
        private object Find(IntPtr pointer) => Objects.TryGetValue(pointer, out object found) ? found : null;
        public void RaiseGlobalVariableAddedEvent(string name, bool isDeclared)
        {
            GlobalVariables[name] = isDeclared;
            Record(GlobalVariableAdded, new object[] { name, isDeclared });
        }
        public void RaiseGlobalVariableDeletedEvent(string name)
        {
            GlobalVariables.Remove(name);
            Record(GlobalVariableDeleted, new object[] { name });
        }
        // Clears the declared or the undeclared globals.
        public void RaiseGlobalVariableClearedEvent(bool isDeclared)
        {
            foreach (string name in new List<string>(GlobalVariables.Keys))
            {
                if (GlobalVariables[name] == isDeclared)
                {
                    GlobalVariables.Remove(name);
                }
            }
            Record(GlobalVariableCleared, new object[] { isDeclared });
        }
        public void RaiseLibraryLoadedEvent(IntPtr library, int libraryType)
        {
            LoadedLibraries[library] = libraryType;
            Record(LibraryLoaded, new object[] { library, libraryType });
        }
        public void RaiseLibraryDeletedEvent(IntPtr library)
        {
            LoadedLibraries.Remove(library);
            Record(LibraryDeleted, new object[] { library });
        }
        public void RaiseRefreshLocalUserFunctionEvent(string name) => Record(RefreshLocalUserFunction, new object[] { name });
    }

    public class UserFunctionLibrary : CallRecorder, IUserFunctionLibrary, IUserFunctionLibraryInternal
    {
        public List<IntPtr> UserFunctions { get; } = new List<IntPtr>();
        public List<string> Variables { get; } = new List<string>();
        public event EventHandler<ServiceCall> LocalUserFunctionAdded, LocalUserFunctionDeleted, LibraryVariableAdded, LibraryVariableDeleted;
        public void RaiseLocalUserFunctionAddedEvent(IntPtr userFunction) => Change(UserFunctions, userFunction, true, LocalUserFunctionAdded);
        public void RaiseLocalUserFunctionDeletedEvent(IntPtr userFunction) => Change(UserFunctions, userFunction, false, LocalUserFunctionDeleted);
        public void DeleteUserFunction(IntPtr userFunction) => Change(UserFunctions, userFunction, false, null);
        public void RaiseLibraryVariableAddedEvent(string name) => Change(Variables, name, true, LibraryVariableAdded);
        public void RaiseLibraryVariableDeletedEvent(string name) => Change(Variables, name, false, LibraryVariableDeleted);
    }

    // Each notification is logged in Calls (CountOf("DescriptionChanged")...).
    public class VeeObject : CallRecorder, IVeeObject, IVeeObjectInternal
    {
        public void DescriptionChanged() => Record(null);
        public void PanelViewChanged() => Record(null);
        public void OnTitleChanged() => Record(null);
        public void PrivateAttributeChanged() => Record(null);
        public void NPortDeviceHightlight() => Record(null);
    }

    public class Context : VeeObject, IContext, IContextInternal
    {
        public List<IntPtr> NPortDevices { get; } = new List<IntPtr>();
        public List<string> Variables { get; } = new List<string>();
        public event EventHandler<ServiceCall> NPortDeviceAdded, NPortDeviceDeleted, ContextVariableAdded, ContextVariableDeleted, ContextVariableCleared;
        public void RaiseNPortDeviceAddedEvent(IntPtr nport) => Change(NPortDevices, nport, true, NPortDeviceAdded);
        public void RaiseNPortDeviceDeletedEvent(IntPtr nport) => Change(NPortDevices, nport, false, NPortDeviceDeleted);
        public void RaiseContextVariableAddedEvent(string name) => Change(Variables, name, true, ContextVariableAdded);
        public void RaiseContextVariableDeletedEvent(string name) => Change(Variables, name, false, ContextVariableDeleted);
        public void RaiseContextVariableClearedEvent()
        {
            Variables.Clear();
            Record(ContextVariableCleared);
        }
    }

    public class HttpProcessingWebRequestEventArgs : EventArgs
    {
        public HttpProcessingWebRequestEventArgs(string time, string clientName, string clientIp, string url)
        {
            Time = time;
            ClientName = clientName;
            ClientIp = clientIp;
            Url = url;
        }
        public string Time { get; }
        public string ClientName { get; }
        public string ClientIp { get; }
        public string Url { get; }
    }

    public class HttpProcessingViewRequestEventArgs : EventArgs
    {
        public HttpProcessingViewRequestEventArgs(string name)
        {
            Name = name;
        }
        public string Name { get; }
    }
}
