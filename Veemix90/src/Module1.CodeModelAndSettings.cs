/*
 * Bridges unmanaged callers into the managed object model. Each static method takes raw pointers
 * or integers and resolves a service through ServiceManager.Instance. It turns null-terminated
 * byte strings into managed strings and native object pointers into IntPtr handles, then forwards
 * the call to raise an event, read or write a setting, or update color-coding and recently-used
 * lists. Code-model callbacks walk from application to solution, and for variable changes on to
 * the startup project's code model, to map a native pointer back to its managed object before
 * raising an event on it. The methods hold no state of their own and return quietly, or with a
 * default value, when a service or intermediate object is absent.
 */
using System;
using System.Runtime.InteropServices;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.Ide.Services;
using Agilent.Vee.Services;


internal unsafe partial class Module1
{
    /// <summary>
    /// Raises the variable-deleted event on the managed library behind the native parentLibrary
    /// pointer. The lookup only runs when project is null, and it uses the startup project's code
    /// model to translate the pointer, so a call with a non-null project does nothing. A null name
    /// or library, or a missing application, solution, startup project or library, ends the call
    /// without raising anything.
    /// </summary>
    static internal void SCodeModel_LibraryVariableDeleted(sbyte* variableName, void* parentLibrary, void* project)
    {
        IUserFunctionLibrary library = null;
        IProject parentProject = null;
        ISolution solution = null;
        IApplication application = null;
        IUserFunctionLibraryInternal libraryInternal = null;
        ICodeModelGetLibraryInternal codeModelGetLibraryInternal = null;
        ICodeModel cm = null;
        string varName = null;
        if (variableName == null)
            return;
        // The name is copied into a managed string before any other check, reading bytes up to the
        // first zero byte.
        varName = new string(variableName);
        if (parentLibrary == null) // If deleted all variables in the library then no need to globals in the library
            return;
        // The service registered under the SApplication key is cast to IApplication. A null result
        // passes the cast and is caught below, but an object of another type would throw
        // InvalidCastException.
        application = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (application == null)
            return;
        solution = application.Solution;
        if (solution == null)
            return;
        // Only the null-project case is handled; with a non-null project the method falls through
        // without raising the event.
        if (project == null)
        {
            parentProject = solution.StartupProject;
            if (parentProject == null)
                return;
            cm = parentProject.CodeModel;
            // The code model must also implement ICodeModelGetLibraryInternal, or this cast
            // throws; that interface is what maps native library pointers back to managed
            // libraries.
            codeModelGetLibraryInternal = (ICodeModelGetLibraryInternal)cm;
            // Wrapping the raw pointer in IntPtr passes it to the managed lookup as an opaque
            // handle; it is not dereferenced here.
            IntPtr pLibrary = new IntPtr(parentLibrary);
            library = codeModelGetLibraryInternal.GetUserFunctionLibraryFromPointer(pLibrary);
            if (library == null)
                return;

            // Raising the event needs the internal interface, so the public library object is cast
            // to IUserFunctionLibraryInternal, which throws if the object lacks it.
            libraryInternal = (IUserFunctionLibraryInternal)library;
            libraryInternal.RaiseLibraryVariableDeletedEvent(varName);
        }
    }

    /// <summary>
    /// Counterpart for contexts: resolves parentContext through the startup project's code model
    /// and raises the variable-added event with the new name. As with the library handler, nothing
    /// happens when project is non-null or when any of application, solution, startup project or
    /// context is missing.
    /// </summary>
    static internal void SCodeModel_ContextVariableAdded(sbyte* variableName, void* parentContext, void* project)
    {
        IContext context = null;
        IProject startupProject = null;
        ISolution solution = null;
        IApplication application = null;
        IContextInternal contextInternal = null;
        ICodeModelGetVeeObjectInternal codeModelGetVeeObjectInternal = null;
        ICodeModel cm = null;
        if (variableName == null)
            return;
        if (parentContext == null)
            return;
        application = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (application == null)
            return;
        solution = application.Solution;
        if (solution == null)
            return;
        if (project == null)
        {
            // With no project given, the startup project's code model is the one used to translate
            // the native pointer.
            startupProject = solution.StartupProject;
            if (startupProject == null)
                return;
            cm = startupProject.CodeModel;
            codeModelGetVeeObjectInternal = (ICodeModelGetVeeObjectInternal)cm;
            IntPtr pContext = new IntPtr(parentContext);
            Object obj = codeModelGetVeeObjectInternal.GetVeeObjectFromPointer(pContext);
            // GetVeeObjectFromPointer returns a plain object. The cast to IContext keeps null as
            // null but throws if the pointer resolves to some other kind of object, so
            // parentContext must point at a context.
            context = (IContext)obj;
            if (context == null)
                return;
            contextInternal = (IContextInternal)context;
            // Here the name is converted only after every lookup has succeeded, whereas the
            // deleted handler converts it first.
            contextInternal.RaiseContextVariableAddedEvent(new string(variableName));
        }
    }

    /// <summary>
    /// Follows the same resolution path as the added handler and ends in
    /// RaiseContextVariableDeletedEvent with the converted name.
    /// </summary>
    static internal void SCodeModel_ContextVariableDeleted(sbyte* variableName, void* parentContext, void* project)
    {
        IContext context = null;
        IProject startupProject = null;
        ISolution solution = null;
        IApplication application = null;
        IContextInternal contextInternal = null;
        ICodeModelGetVeeObjectInternal codeModelGetVeeObjectInternal = null;
        ICodeModel cm = null;
        string varName = null;
        if (variableName == null)
            return;
        varName = new string(variableName);
        if (parentContext == null) // If deleted all variables in the context then no need to globals in the context
            return;
        application = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (application == null)
            return;
        solution = application.Solution;
        if (solution == null)
            return;
        if (project == null)
        {
            startupProject = solution.StartupProject;
            if (startupProject == null)
                return;
            cm = startupProject.CodeModel;
            codeModelGetVeeObjectInternal = (ICodeModelGetVeeObjectInternal)cm;
            IntPtr pContext = new IntPtr(parentContext);
            Object obj = codeModelGetVeeObjectInternal.GetVeeObjectFromPointer(pContext);
            context = (IContext)obj;
            if (context == null)
                return;
            contextInternal = (IContextInternal)context;
            contextInternal.RaiseContextVariableDeletedEvent(varName);
        }
    }

    /// <summary>
    /// Takes no variable name: it resolves the context the same way as the other context handlers
    /// and raises a single cleared event that carries no name.
    /// </summary>
    static internal void SCodeModel_ContextVariableCleared(void* parentContext, void* project)
    {
        IContext context = null;
        IProject startupProject = null;
        ISolution solution = null;
        IApplication application = null;
        IContextInternal contextInternal = null;
        ICodeModelGetVeeObjectInternal codeModelGetVeeObjectInternal = null;
        ICodeModel cm = null;
        if (parentContext == null)
            return;
        application = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (application == null)
            return;
        solution = application.Solution;
        if (solution == null)
            return;
        if (project == null)
        {
            startupProject = solution.StartupProject;
            if (startupProject == null)
                return;
            cm = startupProject.CodeModel;
            codeModelGetVeeObjectInternal = (ICodeModelGetVeeObjectInternal)cm;
            IntPtr pContext = new IntPtr(parentContext);
            Object obj = codeModelGetVeeObjectInternal.GetVeeObjectFromPointer(pContext);
            context = (IContext)obj;
            if (context == null)
                return;
            contextInternal = (IContextInternal)context;
            contextInternal.RaiseContextVariableClearedEvent();
        }
    }

    /// <summary>
    /// Tells native code whether the solution still knows the object at anNPortDevice. It returns 1
    /// when GetVeeObjectFromPointer finds an object, and 0 when the lookup gives null or the
    /// application or solution is unavailable. Unlike the context handlers, it asks the solution
    /// directly rather than a project's code model, so it does not depend on a startup project.
    /// </summary>
    static internal int SCodeModel_NPortDeviceValidInSolution(void* anNPortDevice)
    {
        IApplication application = null;
        ISolution solution = null;
        ISolutionInternal solutionInternal = null;
        IVeeObject nport = null;

       application = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
       if (application != null)
       {
            solution = application.Solution;
            if (solution != null)
            {
                solutionInternal = (ISolutionInternal)solution;
                if(solutionInternal != null)
                {
                    // anNPortDevice is not null-checked; a null pointer becomes IntPtr.Zero, and
                    // the result then depends on the solution's lookup.
                    IntPtr pNPort = new IntPtr(anNPortDevice);
                    nport = solutionInternal.GetVeeObjectFromPointer(pNPort);
                    if (nport != null)
                        return 1;
                    else
                        return 0;
                }
            }
        }
        // Reached when the application or the solution is unavailable.
        return 0;
    }
    
	/// <summary>
	/// Notifies the managed object behind anNPortDevice that its description changed, by resolving
	/// it through the solution and calling DescriptionChanged. An unresolved pointer or a missing
	/// application or solution makes the call a no-op.
	/// </summary>
	static internal void SCodeModel_NPortDeviceDescriptionChanged(void*	anNPortDevice)
	{
	    IApplication application = null;
		ISolution solution = null;
        ISolutionInternal solutionInternal = null;
        IVeeObject nportBase;
        IVeeObjectInternal nport = null;

           application =(IApplication) ServiceManager.Instance.GetService(typeof(SApplication));
		   if (application != null)
		   {
			    solution = application.Solution;
				if (solution != null)
				{
                    solutionInternal = (ISolutionInternal)solution;
					if(solutionInternal != null)
					{
                         IntPtr pNPort = new IntPtr(anNPortDevice);
                         nportBase = solutionInternal.GetVeeObjectFromPointer(pNPort);
						 if (nportBase != null)
						 { 
                           // The public IVeeObject is cast to IVeeObjectInternal to reach the
                           // notification methods; an object that lacks that interface throws
                           // here.
                           nport = (IVeeObjectInternal)nportBase;
						   if (nport != null)
                              nport.DescriptionChanged();
						 }
					}
				}
		   }
       

	}


	/// <summary>
	/// Uses the same solution-based resolution as the description handler, but forwards a
	/// panel-view change through PanelViewChanged.
	/// </summary>
	static internal void SCodeModel_NPortDevicePanelViewChanged(void*	anNPortDevice)
	{
	    IApplication application = null;
		ISolution solution = null;
        ISolutionInternal solutionInternal = null;
        IVeeObject nportBase;
        IVeeObjectInternal nport = null;

           application =(IApplication) ServiceManager.Instance.GetService(typeof(SApplication));
		   if (application != null)
		   {
			    solution = application.Solution;
				if (solution != null)
				{
                    solutionInternal = (ISolutionInternal)solution;
					if(solutionInternal != null)
					{
                         IntPtr pNPort = new IntPtr(anNPortDevice);
                         nportBase = solutionInternal.GetVeeObjectFromPointer(pNPort);
						 if (nportBase != null)
						 { 
                           nport = (IVeeObjectInternal)nportBase;
						   if (nport != null)
                              nport.PanelViewChanged();
						 }
					}
				}
		   }
	}

    /// <summary>
    /// Resolves aContext through the solution, not the code model used by the context-variable
    /// handlers, and calls OnTitleChanged on the internal interface.
    /// </summary>
    static internal void SCodeModel_ContextTitleChanged(void* aContext)
    {
        IApplication application = null;
        ISolution solution = null;
        ISolutionInternal solutionInternal = null;
        IVeeObject contextBase;
        IVeeObjectInternal context = null;

        application = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (application != null)
        {
            solution = application.Solution;
            if (solution != null)
            {
                solutionInternal = (ISolutionInternal)solution;
                if (solutionInternal != null)
                {
                    IntPtr pContext = new IntPtr(aContext);
                    contextBase = solutionInternal.GetVeeObjectFromPointer(pContext);
                    if (contextBase != null)
                    {
                        context = (IVeeObjectInternal)contextBase;
                        if (context != null)
                            context.OnTitleChanged();
                    }
                }
            }
        }

    }

    /// <summary>
    /// Forwards a private-attribute change for the object at nport by calling
    /// PrivateAttributeChanged after the solution-based lookup.
    /// </summary>
    static internal void SCodeModel_PrivateAttributeChangedRequest(void* nport)
    {
        IApplication application = null;
        ISolution solution = null;
        ISolutionInternal solutionInternal = null;
        IVeeObject nportBase;
        IVeeObjectInternal nportInternal = null;

        application = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (application != null)
        {
            solution = application.Solution;
            if (solution != null)
            {
                solutionInternal = (ISolutionInternal)solution;
                if (solutionInternal != null)
                {
                    IntPtr pNPort = new IntPtr(nport);
                    nportBase = solutionInternal.GetVeeObjectFromPointer(pNPort);
                    if (nportBase != null)
                    {
                        nportInternal = (IVeeObjectInternal)nportBase;
                        if (nportInternal != null)
                            nportInternal.PrivateAttributeChanged();
                    }
                }
            }
        }

    }
    /// <summary>
    /// Asks the managed object behind nport to highlight itself through NPortDeviceHightlight. It
    /// exits early when the solution is missing or the pointer does not resolve.
    /// </summary>
    static internal void SCodeModel_NPortDeviceHighlightRequest(void* nport)
    {
        IApplication application = null;
        ISolution solution = null;
        ISolutionInternal solutionInternal = null;
        IVeeObject nportBase;
        IVeeObjectInternal nportInternal = null;

        application = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));

        if (application != null)
        {
            solution = application.Solution;
            if (solution == null)
                return;
            solutionInternal = (ISolutionInternal)solution;
            if (solutionInternal != null)
            {
                IntPtr pNPort = new IntPtr(nport);
                nportBase = solutionInternal.GetVeeObjectFromPointer(pNPort);
                if (nportBase == null)
                    return;
                if (nportBase != null)
                {
                    nportInternal = (IVeeObjectInternal)nportBase;
                    if (nportInternal != null)
                        nportInternal.NPortDeviceHightlight();
                }
            }
        }
    }

    // SHttpServer service
    static internal void SHttpServer_RaiseStartedEvent()
    {
        // Each HTTP server relay fetches the service under the SHttpServer key and casts it to
        // IHttpServerInternal to reach the event raisers. It skips the call when no service is
        // registered.
        IHttpServerInternal serverInternal = null;
        serverInternal = (IHttpServerInternal)ServiceManager.Instance.GetService(typeof(SHttpServer));
        if (serverInternal != null)
            serverInternal.RaiseStartedEvent();
    }
    /// <summary>
    /// Relays the stopped notification the same way as the started one.
    /// </summary>
    static internal void SHttpServer_RaiseStoppedEvent()
    {
        IHttpServerInternal serverInternal = null;
        serverInternal = (IHttpServerInternal)ServiceManager.Instance.GetService(typeof(SHttpServer));
        if (serverInternal != null)
            serverInternal.RaiseStoppedEvent();
    }

    /// <summary>
    /// Relays an error notification; no error details come from native code, only the fact that one
    /// occurred.
    /// </summary>
    static internal void SHttpServer_RaiseErrorOccurredEvent()
    {
        IHttpServerInternal serverInternal = null;
        serverInternal = (IHttpServerInternal)ServiceManager.Instance.GetService(typeof(SHttpServer));
        if (serverInternal != null)
            serverInternal.RaiseErrorOccurredEvent();
    }

    /// <summary>
    /// Packs four native strings into HttpProcessingWebRequestEventArgs in the order timestamp,
    /// client name, client IP, URL, and raises the processing event. The strings are converted only
    /// when the service exists, so with no server service the pointers are never read.
    /// </summary>
    static internal void SHttpServer_RaiseProcessingWebRequestEvent(sbyte* timestamp, sbyte *clientName, sbyte *clientIp, sbyte *url)
    {
        IHttpServerInternal serverInternal = null;
        Agilent.Vee.ObjectModel.HttpProcessingWebRequestEventArgs newArgs;
        string timeString = null;
        string clientNameString = null;
        string clientIpString = null;
        string urlString = null;

         serverInternal = (IHttpServerInternal)ServiceManager.Instance.GetService(typeof(SHttpServer));
        if (serverInternal != null)
        {
            timeString = new string(timestamp);
            clientNameString = new string(clientName);
            clientIpString = new string(clientIp);
            urlString = new string(url);
            newArgs = new Agilent.Vee.ObjectModel.HttpProcessingWebRequestEventArgs(timeString, clientNameString, clientIpString, urlString);
            serverInternal.RaiseProcessingWebRequestEvent(newArgs);
        } 
    }
    /// <summary>
    /// Wraps the converted view name in HttpProcessingViewRequestEventArgs and raises the
    /// processing-view event; the processed relay below carries no arguments.
    /// </summary>
    static internal void SHttpServer_RaiseProcessingViewRequestEvent(sbyte *name)
    {
        IHttpServerInternal serverInternal = null;
        Agilent.Vee.ObjectModel.HttpProcessingViewRequestEventArgs viewArgs = null;

        serverInternal = (IHttpServerInternal)ServiceManager.Instance.GetService(typeof(SHttpServer));
        if (serverInternal != null)
        {
            viewArgs = new Agilent.Vee.ObjectModel.HttpProcessingViewRequestEventArgs(new string(name));
            serverInternal.RaiseProcessingViewRequestEvent(viewArgs);
        } 
    
    }
    
    /// <summary>
    /// Signals that a view request has finished; no data goes with it.
    /// </summary>
    static internal void SHttpServer_RaiseProcessedViewRequestEvent()
    {
        IHttpServerInternal serverInternal = null;

        serverInternal = (IHttpServerInternal)ServiceManager.Instance.GetService(typeof(SHttpServer));
        if (serverInternal != null)
        {
             serverInternal.RaiseProcessedViewRequestEvent();
        }
    
    }


    //SUserSettings service
    static internal int SUserSettings_SettingExists(sbyte* name)
    {
        // All settings relays use UserSettingSection.General, so every native name shares one
        // section. This one returns 1 if the named setting exists there, and 0 if it does not or
        // the settings service is absent.
        IUserSettings settingService = null;
        int exist = 0;
        settingService = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
        if (settingService != null)
        {
            exist = settingService.SettingExists(UserSettingSection.General, new string(name)) == true ? 1 : 0;
        }
        return exist;
    }

    /// <summary>
    /// Native callers pass a C-style int, so any nonzero value is stored as true. For example, 5
    /// becomes byteValue 1 and then true, while 0 stores false.
    /// </summary>
    static internal void SUserSettings_WriteBool(sbyte *name, int value)
    {
        IUserSettings settingService = null;
        settingService = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
        if (settingService != null)
        {
            byte byteValue = value == 0 ? (byte)0 : (byte)1;
            settingService.Write<Boolean>(UserSettingSection.General, new string(name), byteValue == 0 ? false : true);
      
        }
       
    }
    /// <summary>
    /// Checks existence before reading, so a missing setting gives 0 without reaching Read; 1 means
    /// the stored value is true.
    /// </summary>
    static internal int SUserSettings_ReadBool(sbyte *name)
    {
        IUserSettings settingService = null;
        string optionName = null;
        int boolValue = 0;
        settingService = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
        if (settingService != null)
        {
            optionName = new string(name);
            if (settingService.SettingExists(UserSettingSection.General, optionName) == true)
                boolValue = settingService.Read<Boolean>(UserSettingSection.General, optionName) == true ? 1 : 0;
        }
        return boolValue;
    }
    /// <summary>
    /// Stores the int unchanged under the given name in the General section.
    /// </summary>
    static internal void SUserSettings_WriteInt(sbyte *name, int value)
    {
        IUserSettings settingService = null;
        settingService = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
        if (settingService != null)
        {
            settingService.Write<int>(UserSettingSection.General, new string(name), value);
      
        }
       
    }

    /// <summary>
    /// Returns -1 when the settings service is absent. Unlike ReadBool it does not test existence
    /// first, so for a missing setting the result is whatever Read&lt;int&gt; produces.
    /// </summary>
    static internal int SUserSettings_ReadInt(sbyte *name)
    {
        IUserSettings settingService = null;
        int intVal = -1;
        settingService = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
        if (settingService != null)
        {
            intVal = settingService.Read<int>(UserSettingSection.General, new string(name));
        }
        return intVal;
    }

    /// <summary>
    /// Converts both the name and the value from native byte strings and writes the value as a
    /// string setting.
    /// </summary>
    static internal void SUserSettings_WriteString(sbyte *name, sbyte *value)
    {
        IUserSettings settingService = null;
        settingService = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
        if (settingService != null)
        {
            settingService.Write<string>(UserSettingSection.General, new string(name), new string(value));
      
        }
       
    }

    /// <summary>
    /// Returns the stored string's length in managed characters. When buffer is non-null, it also
    /// copies the text into buffer through MarshalAndCopyStringToAnsiBuffer with bufferLength. A
    /// caller can pass a null buffer first to learn the length, then call again with a buffer; the
    /// result is 0 when the settings service is absent.
    /// </summary>
    static internal int SUserSettings_ReadString(sbyte *name, sbyte *buffer, int bufferLength)
    {
        string stl = null;
        IUserSettings settingService = null;
        int length = 0;
        settingService = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
        if (settingService != null)
        {
            stl = settingService.Read<string>(UserSettingSection.General, new string(name));
            length = stl.Length;
            if (buffer != null)
                MarshalAndCopyStringToAnsiBuffer(stl, buffer, bufferLength);
        }
        return length;
    }



   /// <summary>
   /// Uses the same length-then-copy pattern for the user folder path from IUserSettingsInternal.
   /// The length is 0 when the path is null or the service is absent, and the copy is attempted
   /// whenever pathName is non-null.
   /// </summary>
   static internal int SUserSettings_VeeUserFolderPath(sbyte *pathName, int bufferLength)
    {
        string str = null;
        IUserSettingsInternal userSettingsInternal = null;
        int length = 0;
        userSettingsInternal = (IUserSettingsInternal)ServiceManager.Instance.GetService(typeof(SUserSettings));
        if (userSettingsInternal != null)
        {
            str = userSettingsInternal.VeeUserFolderPath;
            if (str != null)
                length = str.Length;
            if (pathName != null)
                MarshalAndCopyStringToAnsiBuffer(str, pathName, bufferLength);
        }
        return length;
    }

   //SColorCodingSettings service
   [return: MarshalAs(UnmanagedType.U1)]
   static internal Boolean SColorCodingSettings_IsCCTreeViewInitialized()
   {
       // The U1 return marshalling gives native callers a one-byte boolean instead of the
       // four-byte default. The result is false when the color-coding service is absent.
       IColorCodingSettings colorCodingSettings = null;
       Boolean isInit = false;
       colorCodingSettings = (IColorCodingSettings)ServiceManager.Instance.GetService(typeof(SColorCodingSettings));
       if (colorCodingSettings != null)
       { 
            isInit = colorCodingSettings.IsCCTreeViewInitialized();
       }
       return isInit;
   }

   //User settings
   static internal int SUserSettings_GetCurrentHomeDir(sbyte *homeDirpath, int bufferLength)
   {
       // Uses the same length-then-copy pattern as the user folder path, reading
       // CurrentVersionHomeDir instead.
       string str = null;
       IUserSettingsInternal userSettingsInternal = null;
       int length = 0;
       userSettingsInternal = (IUserSettingsInternal)ServiceManager.Instance.GetService(typeof(SUserSettings));
       if (userSettingsInternal != null)
       {
           str = userSettingsInternal.CurrentVersionHomeDir;
           if (str != null)
               length = str.Length;
           if(homeDirpath != null)
               MarshalAndCopyStringToAnsiBuffer(str, homeDirpath, bufferLength);
       }
       return length;
   }
   
   /// <summary>
   /// Reports first launch as a one-byte boolean. It returns false when the settings service is
   /// absent, so a missing service looks the same as a later launch.
   /// </summary>
   [return: MarshalAs(UnmanagedType.U1)]
   static internal Boolean SUserSettings_IsFirstTimeLaunching()
   {
       IUserSettingsInternal userSettingsInternal = null;
       Boolean isInit = false;
       userSettingsInternal = (IUserSettingsInternal)ServiceManager.Instance.GetService(typeof(SUserSettings));
       if (userSettingsInternal != null)
       {
           isInit = userSettingsInternal.IsFirstTimeLaunching;
       }
       return isInit;
   }

   /// <summary>
   /// Forwards to the color-coding service's Change and returns its result as a one-byte boolean,
   /// or false when there is no service.
   /// </summary>
   [return: MarshalAs(UnmanagedType.U1)]
   static internal Boolean SColorCodingSettings_Change()
   {
       IColorCodingSettings colorCodingSettings = null;
       Boolean change = false;
       colorCodingSettings = (IColorCodingSettings)ServiceManager.Instance.GetService(typeof(SColorCodingSettings));
       if (colorCodingSettings != null)
       {
           change = colorCodingSettings.Change();
       }
       return change;
   }
   
   /// <summary>
   /// Returns the service's changed count, or 0 when the service is absent. The per-item getters
   /// below each take a position ndx.
   /// </summary>
   static internal int SColorCodingSettings_GetChangedCount()
   {
       IColorCodingSettings colorCodingSettings = null;
       int count = 0;
       colorCodingSettings = (IColorCodingSettings)ServiceManager.Instance.GetService(typeof(SColorCodingSettings));
       if (colorCodingSettings != null)
       {
           count = colorCodingSettings.GetChangedCount();
       }
       return count;
   }

   /// <summary>
   /// bInit arrives as a one-byte native boolean because of the U1 parameter marshalling and is
   /// passed on unchanged.
   /// </summary>
   static internal void SColorCodingSettings_SetInitialized([MarshalAs(UnmanagedType.U1)] Boolean bInit)
   {
       IColorCodingSettings colorCodingSettings = null;
       colorCodingSettings = (IColorCodingSettings)ServiceManager.Instance.GetService(typeof(SColorCodingSettings));
       if (colorCodingSettings != null)
       {
           colorCodingSettings.SetInitialized(bInit);
       }
   }
   /// <summary>
   /// Converts the name, parent name and color name from native strings, then adds a node with
   /// color index cIndex and components r, g, b. The numbers are forwarded as given, with no range
   /// checks here.
   /// </summary>
   static internal void SColorCodingSettings_AddNode(sbyte *name, sbyte *parentName, sbyte *colorName, int cIndex, int r, int g, int b)
   {
       IColorCodingSettings colorCodingSettings = null;
       colorCodingSettings = (IColorCodingSettings)ServiceManager.Instance.GetService(typeof(SColorCodingSettings));
       if (colorCodingSettings != null)
       {
           colorCodingSettings.AddNode(new string(name), new string(parentName), new string(colorName), cIndex, r, g, b);
       }
   }

   /// <summary>
   /// Sets the selected color for the named entry; index and the r, g, b components are forwarded
   /// as given.
   /// </summary>
   static internal void SColorCodingSettings_SetSelectedColor(sbyte *name, int index, int r, int g, int b)
   {
       IColorCodingSettings colorCodingSettings = null;
       colorCodingSettings = (IColorCodingSettings)ServiceManager.Instance.GetService(typeof(SColorCodingSettings));
       if (colorCodingSettings != null)
       {
           colorCodingSettings.SetSelectedColor(new string(name), index, r, g, b);
       }
     
   }
   
   /// <summary>
   /// Like SetSelectedColor, but it also carries a color name, converted from a native string, for
   /// the device entry.
   /// </summary>
   static internal void SColorCodingSettings_SetDeviceColor(sbyte *name, sbyte *colorName, int index, int r, int g, int b)
   {
       IColorCodingSettings colorCodingSettings = null;
       colorCodingSettings = (IColorCodingSettings)ServiceManager.Instance.GetService(typeof(SColorCodingSettings));
       if (colorCodingSettings != null)
       {
           colorCodingSettings.SetDeviceColor(new string(name), new string(colorName), index, r, g, b);
       }
       
   }

   /// <summary>
   /// Returns the color index of the changed device at position ndx, or -1 when the color-coding
   /// service is absent. ndx is forwarded unchanged, so any range handling belongs to the service.
   /// </summary>
   static internal int GetChangedDeviceColorIndexAt(int ndx)
   {
       IColorCodingSettings colorCodingSettings = null;
       int index;
       colorCodingSettings = (IColorCodingSettings)ServiceManager.Instance.GetService(typeof(SColorCodingSettings));
       if (colorCodingSettings != null)
       {
           index = colorCodingSettings.GetChangedDeviceColorIndexAt(ndx);
       }
       else
       {
           index = -1; //Error
       }
       return index;
   }
   
   /// <summary>
   /// Returns the changed device name at ndx as a native byte string made by
   /// MarshalAndCopyStringToAnsi. When the service is absent it returns a null pointer, so native
   /// callers must test for null before use.
   /// </summary>
   static unsafe internal sbyte* GetChangedDeviceNameAt(int ndx)
   {
       IColorCodingSettings colorCodingSettings = null;
       sbyte *returnVal;
       string name = null;
       colorCodingSettings = (IColorCodingSettings)ServiceManager.Instance.GetService(typeof(SColorCodingSettings));
       if (colorCodingSettings != null)
       {
           name = colorCodingSettings.GetChangedDeviceNameAt(ndx);
           returnVal = MarshalAndCopyStringToAnsi(name);
       }
       else
       {
           returnVal = null;
       }

       return returnVal;
   }

   /// <summary>
   /// Resets the color-coding settings through the service; does nothing when the service is
   /// absent.
   /// </summary>
   static internal void SColorCodingSettings_Reset()
   {
       IColorCodingSettings colorCodingSettings = null;
       colorCodingSettings = (IColorCodingSettings)ServiceManager.Instance.GetService(typeof(SColorCodingSettings));
       if (colorCodingSettings != null)
       {
           colorCodingSettings.Reset();
       }
       
   }

   /// <summary>
   /// Triggers the service's Export with no arguments; does nothing when the service is absent.
   /// </summary>
   static internal void SColorCodingSettings_Export()
   {
       IColorCodingSettings colorCodingSettings = null;
       colorCodingSettings = (IColorCodingSettings)ServiceManager.Instance.GetService(typeof(SColorCodingSettings));
       if (colorCodingSettings != null)
       {
           colorCodingSettings.Export();
       }
        
   }

   /// <summary>
   /// Triggers the service's Import with no arguments; does nothing when the service is absent.
   /// </summary>
   static internal void SColorCodingSettings_Import()
   {
       IColorCodingSettings colorCodingSettings = null;
       colorCodingSettings = (IColorCodingSettings)ServiceManager.Instance.GetService(typeof(SColorCodingSettings));
       if (colorCodingSettings != null)
       {
           colorCodingSettings.Import();
       }
        
   }   

   /// <summary>
   /// Writes a color-coding entry by name and value, both converted from native byte strings.
   /// </summary>
   static internal void SColorCodingSettings_WriteColorCoding(sbyte *name, sbyte *value)
   {
       IColorCodingSettings colorCodingSettings = null;
       colorCodingSettings = (IColorCodingSettings)ServiceManager.Instance.GetService(typeof(SColorCodingSettings));
       if (colorCodingSettings != null)
       {
            colorCodingSettings.WriteColorCoding(new string(name), new string(value));
       }
   }

	// SMruFiles services
    static internal void SMruFiles_Add(sbyte *name,  int isMerge)
    {
        // Adds the file to the recently-used list. isMerge follows the C-style rule, where any
        // nonzero value means true.
        IMruFiles mruFiles = null;
        mruFiles = (IMruFiles)ServiceManager.Instance.GetService(typeof(SMruFiles));
        if (mruFiles != null)
        {
            mruFiles.Add(new string(name), isMerge == 0 ? false : true);
        }
    }

    /// <summary>
    /// Adds a control entry to the list registered under SMruBuiltInDotNetControls, cast to
    /// IMruControls. All four strings are converted from native byte strings before the call.
    /// </summary>
    static internal void SMruBuiltInDotNetControls_Add(sbyte *name, sbyte *selectorName, sbyte *execarg1,  sbyte *execarg2)
    {
        IMruControls mruControls = null;
        mruControls = (IMruControls)ServiceManager.Instance.GetService(typeof(SMruBuiltInDotNetControls));
        if (mruControls != null)
        {
            mruControls.Add(new string(name), new string(selectorName), new string(execarg1), new string(execarg2));
        }
    }





}
