/*
 * Bridges calls from unmanaged-style code into managed IDE services. Each static method resolves a
 * service through ServiceManager.Instance.GetService, casts it to the interface or class it needs,
 * then forwards the call or raises an event on it. Nothing is cached, so every call looks the
 * service up again and does nothing if the lookup yields null. Flags cross as Int32 values where
 * zero means false and anything else true. Text arrives as null-terminated sbyte pointers turned
 * into managed strings, and native objects pass through as IntPtr handles. The code-model
 * callbacks act only when their project pointer is null, and then target the solution's startup
 * project.
 */
using System;
using System.Runtime.InteropServices;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.Ide.Services;
using Agilent.Vee.Services;
using Agilent.Vee.VeerunInterop;

partial class Module1
{
    /// <summary>
    /// Reports the location panel's visibility as 1 or 0. It returns 0 both when the panel is
    /// hidden and when no status bar service is registered, so callers cannot tell the two cases
    /// apart.
    /// </summary>
    internal static Int32
    SStatusBar_get_LocationPanelVisible()
    {
        IStatusBar myIStatusBar = null;
        Int32 retVal = 0;
        // The service is keyed by the SStatusBar type but used through IStatusBar. The explicit
        // cast throws if a registered, non-null object does not implement that interface.
        myIStatusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(SStatusBar));
        if (myIStatusBar != null)
        {
            // The bool is mapped to 1 or 0 so the result fits the Int32 return used across the
            // boundary.
            retVal = (myIStatusBar.LocationPanelVisible == true) ? 1 : 0;
        }
        return retVal;
    }

    /// <summary>
    /// Sets visibility from an integer flag: 0 hides the panel and any other value shows it.
    /// Without a status bar service the value is silently dropped.
    /// </summary>
    internal static void
    SStatusBar_set_LocationPanelVisible(Int32 value)
    {
        IStatusBar myIStatusBar = null;
        myIStatusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(SStatusBar));
        if (myIStatusBar != null)
        {
            // For example, value 5 becomes true and value 0 becomes false; negative numbers also
            // count as true.
            myIStatusBar.LocationPanelVisible = (value == 0) ? false : true;
        }
    }

    /// <summary>
    /// Uses the same 1/0 mapping as the location panel getter, applied to the size panel; a missing
    /// service also yields 0.
    /// </summary>
    internal static Int32
    SStatusBar_get_SizePanelVisible()
    {
        IStatusBar myIStatusBar = null;
        Int32 retVal = 0;
        myIStatusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(SStatusBar));
        if (myIStatusBar != null)
        {
            retVal = (myIStatusBar.SizePanelVisible == true) ? 1 : 0;
        }
        return retVal;
    }

    /// <summary>
    /// Any non-zero value turns the size panel on, and 0 turns it off; nothing happens when the
    /// service is absent.
    /// </summary>
    internal static void
    SStatusBar_set_SizePanelVisible(Int32 value)
    {
        IStatusBar myIStatusBar = null;
        myIStatusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(SStatusBar));
        if (myIStatusBar != null)
        {
            myIStatusBar.SizePanelVisible = (value == 0) ? false : true;
        }
    }

    /// <summary>
    /// Returns 1 only when a status bar exists and its message updates are enabled; every other
    /// case gives 0.
    /// </summary>
    internal static Int32
    SStatusBar_get_StatusMessageUpdatesEnabled()
    {
        IStatusBar myIStatusBar = null;
        Int32 retVal = 0;
        myIStatusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(SStatusBar));
        if (myIStatusBar != null)
        {
            retVal = (myIStatusBar.StatusMessageUpdatesEnabled == true) ? 1 : 0;
        }
        return retVal;
    }

    /// <summary>
    /// Non-zero enables message updates and zero disables them, for example 2 enables and 0
    /// disables.
    /// </summary>
    internal static void
    SStatusBar_set_StatusMessageUpdatesEnabled(Int32 value)
    {
        IStatusBar myIStatusBar = null;
        myIStatusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(SStatusBar));
        if (myIStatusBar != null)
        {
            myIStatusBar.StatusMessageUpdatesEnabled = (value == 0) ? false : true;
        }
    }

    /// <summary>
    /// Passes the percentage through unchanged. There is no clamping to 0–100 here, so any range
    /// handling is left to the status bar.
    /// </summary>
    internal static void
    SStatusBar_UpdateProgress(Int32 percentComplete)
    {
        IStatusBar myIStatusBar = null;
        myIStatusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(SStatusBar));
        if (myIStatusBar != null)
        {
            myIStatusBar.UpdateProgress(percentComplete);
        }
    }

    /// <summary>
    /// Forwards the coordinate pair exactly as given, with no validation or conversion.
    /// </summary>
    internal static void
    SStatusBar_UpdateLocationPanel(Int32 left, Int32 top)
    {
        IStatusBar myIStatusBar = null;
        myIStatusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(SStatusBar));
        if (myIStatusBar != null)
        {
            myIStatusBar.UpdateLocationPanel(left, top);
        }
    }

    /// <summary>
    /// Forwards width and height unchanged, in the same way as the location panel update.
    /// </summary>
    internal static void
    SStatusBar_UpdateSizePanel(Int32 width, Int32 height)
    {
        IStatusBar myIStatusBar = null;
        myIStatusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(SStatusBar));
        if (myIStatusBar != null)
        {
            myIStatusBar.UpdateSizePanel(width, height);
        }
    }

    /// <summary>
    /// Converts the null-terminated byte string to a managed string and writes it using the status
    /// bar's default WriteStatus overload.
    /// </summary>
    internal unsafe static void
    SStatusBar_WriteStatus(sbyte* message)
    {
        IStatusBar myIStatusBar = null;

        // The null check comes before the service lookup, so a null message returns without
        // touching the service.
        if (message == null)
        {
            return;
        }
        myIStatusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(SStatusBar));
        if (myIStatusBar != null)
        {
            // new string(sbyte*) reads bytes up to the first zero byte and decodes them with
            // Encoding.Default.
            myIStatusBar.WriteStatus(new string(message));
        }
    }

    /// <summary>
    /// Adds an importance level. The Int32 is cast straight to StatusBarMessageImportance, and enum
    /// casts do not validate, so an out-of-range number passes through as an undefined member.
    /// </summary>
    internal unsafe static void
    SStatusBar_WriteStatus2(sbyte* message, Int32 importance)
    {
        IStatusBar myIStatusBar = null;

        if (message == null)
        {
            return;
        }
        myIStatusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(SStatusBar));
        if (myIStatusBar != null)
        {
            // For example, an importance of 1 becomes whichever StatusBarMessageImportance member
            // has the underlying value 1.
            myIStatusBar.WriteStatus(new string(message), (StatusBarMessageImportance)importance);
        }
    }

    /// <summary>
    /// Behaves like WriteStatus2 but also passes a display duration in milliseconds, unchanged.
    /// </summary>
    internal unsafe static void
    SStatusBar_WriteStatus3(sbyte* message, Int32 importance, Int32 millisecondsToDisplay)
    {
        IStatusBar myIStatusBar = null;

        if (message == null)
        {
            return;
        }
        myIStatusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(SStatusBar));
        if (myIStatusBar != null)
        {
            myIStatusBar.WriteStatus(new string(message), (StatusBarMessageImportance)importance, millisecondsToDisplay);
        }
    }

    /// <summary>
    /// Calls WriteStatusAfterDelay instead of WriteStatus. The delay is forwarded in milliseconds
    /// as given, and the importance is cast in the same unchecked way.
    /// </summary>
    internal unsafe static void
    SStatusBar_WriteStatusAfterDelay(sbyte* message, Int32 importance, Int32 millisecondsToDelay)
    {
        IStatusBar myIStatusBar = null;

        if (message == null)
        {
            return;
        }
        myIStatusBar = (IStatusBar)ServiceManager.Instance.GetService(typeof(SStatusBar));
        if (myIStatusBar != null)
        {
            myIStatusBar.WriteStatusAfterDelay(new string(message), (StatusBarMessageImportance)importance, millisecondsToDelay);
        }
    }

    /// <summary>
    /// Looks up an output pane by name, makes it the active pane, then appends the text without a
    /// line break. If the output window service or the named pane does not exist, the message is
    /// discarded; no pane is created here.
    /// </summary>
    internal unsafe static void
    SOutputWindow_Write(sbyte* paneName, sbyte* message)
    {
        IOutputWindowPane pane;
        IOutputWindow myIOutputWindow = null;
        pane = null;

        myIOutputWindow = (IOutputWindow)ServiceManager.Instance.GetService(typeof(SOutputWindow));
        if (myIOutputWindow != null)
        {
            pane = myIOutputWindow.GetPane(new string(paneName));
            if (pane != null)
            {
                myIOutputWindow.ActivePane = pane;
                pane.Write(new string(message));
            }
        }
    }

    /// <summary>
    /// Uses the same lookup and activation as SOutputWindow_Write, but ends the text with a line
    /// break through WriteLine.
    /// </summary>
    internal unsafe static void
    SOutputWindow_WriteLine(sbyte* paneName, sbyte* message)
    {
        IOutputWindowPane pane;
        IOutputWindow myIOutputWindow = null;
        pane = null;

        myIOutputWindow = (IOutputWindow)ServiceManager.Instance.GetService(typeof(SOutputWindow));
        if (myIOutputWindow != null)
        {
            pane = myIOutputWindow.GetPane(new string(paneName));
            if (pane != null)
            {
                myIOutputWindow.ActivePane = pane;
                pane.WriteLine(new string(message));
            }
        }
    }

    /// <summary>
    /// When clearAll is true, every pane is cleared and paneName is never read; otherwise only the
    /// named pane is cleared, and an unknown name does nothing. The bool is marshaled as a single
    /// byte (UnmanagedType.U1), where zero is false and any non-zero byte is true.
    /// </summary>
    internal unsafe static void
    SOutputWindow_ClearPanesFromNameOrAllPanes(sbyte* paneName, [MarshalAs(UnmanagedType.U1)] bool clearAll)
    {
        IOutputWindow myIOutputWindow = null;
        IOutputWindowPane pane = null;

        myIOutputWindow = (IOutputWindow)ServiceManager.Instance.GetService(typeof(SOutputWindow));
        if (myIOutputWindow != null)
        {
            if (clearAll == true)
            {
                myIOutputWindow.ClearAllPanes();
            }
            else
            {
                // Only this branch converts paneName to a string.
                pane = myIOutputWindow.GetPane(new string(paneName));
                if (pane != null)
                {
                    pane.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Raises the selection-changed event with SelectionType.NullSelection every time. No selection
    /// details cross the boundary, because the method takes no arguments.
    /// </summary>
    internal static void
    STrackSelection_RaiseSelectionChangedEvent()
    {
        ITrackSelectionInternal myITrackSelectionInternal = null;

        // The raise method sits on ITrackSelectionInternal, so the registered service must
        // implement that interface or the cast throws.
        myITrackSelectionInternal = (ITrackSelectionInternal)ServiceManager.Instance.GetService(typeof(STrackSelection));
        if (myITrackSelectionInternal != null)
        {
            myITrackSelectionInternal.RaiseSelectionChangedEvent(SelectionType.NullSelection);
        }
    }

    /// <summary>
    /// Asks the properties window service to raise its event for refreshing property descriptors;
    /// no data is passed.
    /// </summary>
    internal static void
    SPropertiesWindowInternal_RaiseUpdatePropertyDescriptorsEvent()
    {
        IPropertiesWindowInternal myIPropertiesWindowInternal = null;

        myIPropertiesWindowInternal = (IPropertiesWindowInternal)ServiceManager.Instance.GetService(typeof(SPropertiesWindowInternal));
        if (myIPropertiesWindowInternal != null)
        {
            myIPropertiesWindowInternal.RaiseUpdatePropertyDescriptorsEvent();
        }
    }

    /// <summary>
    /// The carrier pointer is handed on as an opaque IntPtr without being read here, so its meaning
    /// and lifetime stay with the caller and the event's handlers.
    /// </summary>
    internal unsafe static void
    SPropertiesWindowInternal_RaiseUpdateCarrierRClickContextPropertyEvent(void* carrier)
    {
        IPropertiesWindowInternal myIPropertiesWindowInternal = null;

        myIPropertiesWindowInternal = (IPropertiesWindowInternal)ServiceManager.Instance.GetService(typeof(SPropertiesWindowInternal));
        if (myIPropertiesWindowInternal != null)
        {
            myIPropertiesWindowInternal.RaiseUpdateCarrierRClickContextProperty((IntPtr) carrier);
        }
    }

    /// <summary>
    /// This raises an event rather than moving focus directly; what happens next depends on that
    /// event's handlers.
    /// </summary>
    internal static void
    SPropertiesWindowInternal_SetFocusToDefaultProperty()
    {
        IPropertiesWindowInternal myIPropertiesWindowInternal = null;

        myIPropertiesWindowInternal = (IPropertiesWindowInternal)ServiceManager.Instance.GetService(typeof(SPropertiesWindowInternal));
        if (myIPropertiesWindowInternal != null)
        {
            myIPropertiesWindowInternal.RaiseSetFocusToDefaultPropertyEvent();
        }
    }

    /// <summary>
    /// Each of the four solution lifecycle methods raises one event on the application service and
    /// does nothing else. The sequence of opening, opened, closing and closed depends entirely on
    /// the order of the calls.
    /// </summary>
    internal static void
    SApplication_RaiseSolutionOpeningEvent()
    {
        IdeApplication myIdeApplication = null;

        // Here the SApplication service is cast to the concrete IdeApplication class. The
        // code-model methods below cast the same lookup to the IApplication interface instead.
        myIdeApplication = (IdeApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIdeApplication != null)
        {
            myIdeApplication.RaiseSolutionOpeningEvent();
        }
    }

    internal static void
    SApplication_RaiseSolutionOpenedEvent()
    {
        IdeApplication myIdeApplication = null;

        myIdeApplication = (IdeApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIdeApplication != null)
        {
            myIdeApplication.RaiseSolutionOpenedEvent();
        }
    }

    internal static void
    SApplication_RaiseSolutionClosingEvent()
    {
        IdeApplication myIdeApplication = null;

        myIdeApplication = (IdeApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIdeApplication != null)
        {
            myIdeApplication.RaiseSolutionClosingEvent();
        }
    }

    internal static void
    SApplication_RaiseSolutionClosedEvent()
    {
        IdeApplication myIdeApplication = null;

        myIdeApplication = (IdeApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIdeApplication != null)
        {
            myIdeApplication.RaiseSolutionClosedEvent();
        }
    }

    /// <summary>
    /// Raises the print request and returns the handler's string after passing it through
    /// MarshalAndCopyStringToAnsi. It returns null when no application service exists, so callers
    /// must handle a null pointer.
    /// </summary>
    internal unsafe static sbyte*
    SApplication_RaiseSolutionPrintRequestedEvent()
    {
        IdeApplication myIdeApplication = null;
        sbyte* retString;
        string tempString = null;

        myIdeApplication = (IdeApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIdeApplication != null)
        {
            // The string returned here comes from the event raised on the application object, not
            // from this method.
            tempString = myIdeApplication.RaiseSolutionPrintRequestedEvent();

            retString = MarshalAndCopyStringToAnsi(tempString);
            return retString;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Converts the Int16 view mode with VeeConstants.ConvertShortToViewMode before raising the
    /// event; the conversion runs only after the service is found.
    /// </summary>
    internal static void
    SApplication_ViewModeChanged(Int16 viewMode)
    {
        IdeApplication myIdeApplication = null;

        myIdeApplication = (IdeApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIdeApplication != null)
        {
            ViewMode myViewMode = VeeConstants.ConvertShortToViewMode(viewMode);
            myIdeApplication.RaiseViewModeChanged(myViewMode);
        }
    }

    /// <summary>
    /// Walks from the application to its solution and then the startup project, stopping silently
    /// at the first null. Only the startup project receives the change, and the mode is converted
    /// from Int16 with VeeConstants.ConvertShortToExecutionMode.
    /// </summary>
    internal static void
    SSolution_RaiseExecutionModeChangedEvent(Int16 newCompatMode)
    {
        IdeApplication myIdeApplication = null;
        ISolution mySolution = null;
        IProject myIProject = null;
        IProjectInternal myIProjectInternal = null;

        myIdeApplication = (IdeApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIdeApplication != null)
        {
            mySolution = myIdeApplication.Solution;
            if (mySolution != null)
            {
                myIProject = mySolution.StartupProject;
                if (myIProject != null)
                {
                    // The project must implement IProjectInternal to expose the raise method;
                    // otherwise the explicit cast throws.
                    myIProjectInternal = (IProjectInternal)myIProject;
                    if (myIProjectInternal != null)
                    {
                        ExecutionMode myExecutionMode = VeeConstants.ConvertShortToExecutionMode(newCompatMode);
                        myIProjectInternal.RaiseExecutionModeChangedEvent(myExecutionMode);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Raises the solution name-changed event without passing any name; receivers must read the
    /// current name themselves.
    /// </summary>
    internal static void
    SSolution_RaiseSolutionNameChangedEvent()
    {
        IdeApplication myIdeApplication = null;

        myIdeApplication = (IdeApplication)ServiceManager.Instance.GetService(typeof(Agilent.Vee.ObjectModel.SApplication));
        if (myIdeApplication != null)
        {
            myIdeApplication.RaiseSolutionNameChangedEvent();
        }
    }

    /// <summary>
    /// Notifies a parent context that a device object was added. The parent arrives as a raw
    /// pointer and is mapped back to its managed object through the code model, while the new
    /// object is passed on as a raw IntPtr. A non-null project pointer makes the call a no-op.
    /// </summary>
    internal unsafe static void
    SCodeModel_OnVeeObjectAddedToContext(void* newNport, void* parentContextVoidStar, void* project)
    {
        IProject myIProject = null;
        ISolution mySolution = null;
        IApplication myIApplication = null;
        IVeeObject parentContext;
        IContextInternal parentContextInternal = null;
        ICodeModelGetVeeObjectInternal myICodeModel = null;
        Agilent.Vee.ObjectModel.ICodeModel pointedToCodeModel = null;

        myIApplication = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIApplication != null)
        {
            mySolution = myIApplication.Solution;
            // Only a null project pointer is acted on, and the work then goes to the startup
            // project. A non-null pointer skips the notification entirely.
            if ((mySolution != null) && (project == null))
            {
                myIProject = mySolution.StartupProject;
                if (myIProject != null)
                {
                    pointedToCodeModel = myIProject.CodeModel;
                    myICodeModel = (ICodeModelGetVeeObjectInternal)pointedToCodeModel;
                    // GetVeeObjectFromPointer turns the parent's native address into a managed
                    // IVeeObject. It is then cast to IContextInternal to reach the raise method,
                    // so the code model must implement ICodeModelGetVeeObjectInternal.
                    parentContext = myICodeModel.GetVeeObjectFromPointer((IntPtr)parentContextVoidStar);
                    parentContextInternal = (IContextInternal)parentContext;
                    parentContextInternal.RaiseNPortDeviceAddedEvent((IntPtr)newNport);
                }
            }
        }
    }

    /// <summary>
    /// Counterpart for deletion: the parent is looked up the same way and told which device object
    /// is being removed. Here a null parent simply skips the event.
    /// </summary>
    internal unsafe static void
    SCodeModel_OnVeeObjectDeletingFromContext(void* deletingNport, void* parentContextVoidStar, void* project)
    {
        IContextInternal parentContextInternal = null;
        IProject myIProject = null;
        ISolution mySolution = null;
        IApplication myIApplication = null;
        IVeeObject parentContext;
        ICodeModelGetVeeObjectInternal myICodeModel = null;
        Agilent.Vee.ObjectModel.ICodeModel pointedToCodeModel = null;

        myIApplication = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIApplication != null)
        {
            mySolution = myIApplication.Solution;
            if ((mySolution != null) && (project == null))
            {
                myIProject = mySolution.StartupProject;
                if (myIProject != null)
                {
                    pointedToCodeModel = myIProject.CodeModel;
                    myICodeModel = (ICodeModelGetVeeObjectInternal)pointedToCodeModel;
                    parentContext = myICodeModel.GetVeeObjectFromPointer((IntPtr)parentContextVoidStar);
                    parentContextInternal = (IContextInternal)parentContext;
                    if (parentContextInternal != null)
                    {
                        parentContextInternal.RaiseNPortDeviceDeletedEvent((IntPtr)deletingNport);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Raises the added event on the startup project's local user function library. The library
    /// comes from the code model, so unlike the external deletion below, no library pointer is
    /// needed.
    /// </summary>
    internal unsafe static void
    SCodeModel_LocalUserFunctionAddedToLibrary(void* newUF, void* project)
    {
        IProject myIProject = null;
        ISolution mySolution = null;
        IApplication myIApplication = null;
        Agilent.Vee.ObjectModel.ICodeModel pointedToCodeModel = null;
        IUserFunctionLibraryInternal myLibraryUFInterface = null;
        IUserFunctionLibrary userFunctionLibrary = null;

        myIApplication = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIApplication != null)
        {
            mySolution = myIApplication.Solution;
            if ((mySolution != null) && (project == null))
            {
                myIProject = mySolution.StartupProject;
                if (myIProject != null)
                {
                    pointedToCodeModel = myIProject.CodeModel;
                    // No pointer lookup happens here, because the local library is read as a
                    // property of the code model.
                    userFunctionLibrary = pointedToCodeModel.LocalUserFunctionLibrary;
                    myLibraryUFInterface = (IUserFunctionLibraryInternal)userFunctionLibrary;
                    myLibraryUFInterface.RaiseLocalUserFunctionAddedEvent((IntPtr)newUF);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors the added callback. The function pointer is forwarded as an IntPtr, and the event is
    /// skipped when the local library is null.
    /// </summary>
    internal unsafe static void
    SCodeModel_LocalUserFunctionDeletedFromLibrary(void* deletingUF, void* project)
    {
        IUserFunctionLibraryInternal myLibraryUFInterface = null;
        IProject myIProject = null;
        ISolution mySolution = null;
        IApplication myIApplication = null;
        Agilent.Vee.ObjectModel.ICodeModel pointedToCodeModel = null;
        IUserFunctionLibrary userFunctionLibrary = null;

        myIApplication = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIApplication != null)
        {
            mySolution = myIApplication.Solution;
            if ((mySolution != null) && (project == null))
            {
                myIProject = mySolution.StartupProject;
                if (myIProject != null)
                {
                    pointedToCodeModel = myIProject.CodeModel;
                    userFunctionLibrary = pointedToCodeModel.LocalUserFunctionLibrary;
                    myLibraryUFInterface = (IUserFunctionLibraryInternal)userFunctionLibrary;
                    if (myLibraryUFInterface != null)
                    {
                        myLibraryUFInterface.RaiseLocalUserFunctionDeletedEvent((IntPtr)deletingUF);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlike the local-function callbacks, this one deletes rather than notifies. The library is
    /// found from libraryPtr with GetUserFunctionLibraryFromPointer, and if the pointer is not
    /// recognised the lookup yields null and the call has no effect.
    /// </summary>
    internal unsafe static void
    SCodeModel_DeleteExternalUserFunction(void* deletingUF, void* libraryPtr, void* project)
    {
        IUserFunctionLibraryInternal myLibraryUFInterface = null;
        IUserFunctionLibrary userFunctionLibrary = null;
        IProject myIProject = null;
        ISolution mySolution = null;
        IApplication myIApplication = null;
        ICodeModelGetLibraryInternal myIPointedToCodeModel = null;

        myIApplication = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIApplication != null)
        {
            mySolution = myIApplication.Solution;
            if ((mySolution != null) && (project == null))
            {
                myIProject = mySolution.StartupProject;
                if (myIProject != null)
                {
                    myIPointedToCodeModel = (ICodeModelGetLibraryInternal)(myIProject.CodeModel);
                    userFunctionLibrary = myIPointedToCodeModel.GetUserFunctionLibraryFromPointer((IntPtr)libraryPtr);
                    if (userFunctionLibrary != null)
                    {
                        myLibraryUFInterface = (IUserFunctionLibraryInternal)userFunctionLibrary;
                        if (myLibraryUFInterface != null)
                        {
                            myLibraryUFInterface.DeleteUserFunction((IntPtr)deletingUF);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reports a loaded library to the startup project's code model, passing the pointer and the
    /// Int32 library type through unchanged. A null library pointer returns before the service
    /// lookup.
    /// </summary>
    internal unsafe static void
    SCodeModel_LibraryLoaded(void* libraryPtr, Int32 libraryType, void* project)
    {
        IProject myIProject = null;
        ISolution mySolution = null;
        IApplication myIApplication = null;
        ICodeModelInternal myIPointedToCodeModel = null;

        if (libraryPtr == null)
        {
            return;
        }
        myIApplication = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIApplication != null)
        {
            mySolution = myIApplication.Solution;
            if (mySolution != null)
            {
                if (project == null)
                {
                    myIProject = mySolution.StartupProject;
                    if (myIProject != null)
                    {
                        myIPointedToCodeModel = (ICodeModelInternal)(myIProject.CodeModel);
                        myIPointedToCodeModel.RaiseLibraryLoadedEvent((IntPtr)libraryPtr, libraryType);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Follows the same route as SCodeModel_LibraryLoaded but carries no library type; a null
    /// library pointer is ignored.
    /// </summary>
    internal unsafe static void
    SCodeModel_LibraryDeleted(void* libraryPtr, void* project)
    {
        IProject myIProject = null;
        ISolution mySolution = null;
        IApplication myIApplication = null;
        ICodeModelInternal myIPointedToCodeModel = null;

        if (libraryPtr == null)
        {
            return;
        }
        myIApplication = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIApplication != null)
        {
            mySolution = myIApplication.Solution;
            if (mySolution != null)
            {
                if (project == null)
                {
                    myIProject = mySolution.StartupProject;
                    if (myIProject != null)
                    {
                        myIPointedToCodeModel = (ICodeModelInternal)(myIProject.CodeModel);
                        myIPointedToCodeModel.RaiseLibraryDeletedEvent((IntPtr)libraryPtr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Declared and undeclared global additions share RaiseGlobalVariableAddedEvent and differ only
    /// in its second argument: true here, false in the undeclared variant below.
    /// </summary>
    internal unsafe static void
    SCodeModel_DeclaredGlobaleVariableAdded(sbyte* variableName, void* project)
    {
        IProject myIProject = null;
        ISolution mySolution = null;
        IApplication myIApplication = null;
        Agilent.Vee.ObjectModel.ICodeModel pointedToCodeModel = null;
        ICodeModelInternal myCodeModelInternal = null;

        if (variableName == null)
        {
            return;
        }
        myIApplication = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIApplication != null)
        {
            mySolution = myIApplication.Solution;
            if (mySolution != null)
            {
                if (project == null)
                {
                    myIProject = mySolution.StartupProject;
                    if (myIProject != null)
                    {
                        pointedToCodeModel = myIProject.CodeModel;
                        myCodeModelInternal = (ICodeModelInternal)(pointedToCodeModel);
                        myCodeModelInternal.RaiseGlobalVariableAddedEvent(new string(variableName), true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Passes false as the declared flag; otherwise the routing and null handling are the same as
    /// the declared version.
    /// </summary>
    internal unsafe static void
    SCodeModel_UndeclaredGlobalVariableAdded(sbyte* variableName, void* project)
    {
        IProject myIProject = null;
        ISolution mySolution = null;
        IApplication myIApplication = null;
        Agilent.Vee.ObjectModel.ICodeModel pointedToCodeModel = null;
        ICodeModelInternal myCodeModelInternal = null;

        if (variableName == null)
        {
            return;
        }
        myIApplication = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIApplication != null)
        {
            mySolution = myIApplication.Solution;
            if (mySolution != null)
            {
                if (project == null)
                {
                    myIProject = mySolution.StartupProject;
                    if (myIProject != null)
                    {
                        pointedToCodeModel = myIProject.CodeModel;
                        myCodeModelInternal = (ICodeModelInternal)(pointedToCodeModel);
                        myCodeModelInternal.RaiseGlobalVariableAddedEvent(new string(variableName), false);
                    }
                }
            }
        }
    }

    internal unsafe static void
    SCodeModel_GlobalVariableDeleted(sbyte* variableName, void* project)
    {
        IProject myIProject = null;
        ISolution mySolution = null;
        IApplication myIApplication = null;
        Agilent.Vee.ObjectModel.ICodeModel pointedToCodeModel = null;
        ICodeModelInternal codeModelInternal = null;
        string sname = null;

        if (variableName == null)
        {
            return;
        }
        // The name is converted before the service lookup, so the conversion happens even when no
        // application service is found.
        sname = new string(variableName);
        myIApplication = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIApplication != null)
        {
            mySolution = myIApplication.Solution;
            if (mySolution != null)
            {
                if (project == null)
                {
                    myIProject = mySolution.StartupProject;
                    if (myIProject != null)
                    {
                        pointedToCodeModel = myIProject.CodeModel;
                        codeModelInternal = (ICodeModelInternal)pointedToCodeModel;
                        codeModelInternal.RaiseGlobalVariableDeletedEvent(sname);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Passes the converted string to RaiseRefreshLocalUserFunctionEvent. Conversion order and
    /// routing follow SCodeModel_GlobalVariableDeleted.
    /// </summary>
    internal unsafe static void
    SCodeModel_RefreshLocalUserFunction(sbyte* variableName, void* project)
    {
        IProject myIProject = null;
        ISolution mySolution = null;
        IApplication myIApplication = null;
        Agilent.Vee.ObjectModel.ICodeModel pointedToCodeModel = null;
        ICodeModelInternal codeModelInternal = null;
        string sname = null;

        if (variableName == null)
        {
            return;
        }
        sname = new string(variableName);
        myIApplication = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIApplication != null)
        {
            mySolution = myIApplication.Solution;
            if (mySolution != null)
            {
                if (project == null)
                {
                    myIProject = mySolution.StartupProject;
                    if (myIProject != null)
                    {
                        pointedToCodeModel = myIProject.CodeModel;
                        codeModelInternal = (ICodeModelInternal)pointedToCodeModel;
                        codeModelInternal.RaiseRefreshLocalUserFunctionEvent(sname);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Takes no name. The single-byte bool, forwarded unchanged, is the flag passed to
    /// RaiseGlobalVariableClearedEvent, matching the declared flag of the add callbacks. The only
    /// pointer is the project, which must be null for anything to happen.
    /// </summary>
    internal unsafe static void
    SCodeModel_GlobalVariableCleared([MarshalAs(UnmanagedType.U1)] bool isDeclared, void* project)
    {
        IProject myIProject = null;
        ISolution mySolution = null;
        IApplication myIApplication = null;
        Agilent.Vee.ObjectModel.ICodeModel pointedToCodeModel = null;
        ICodeModelInternal myCodeModelInternal = null;

        myIApplication = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIApplication != null)
        {
            mySolution = myIApplication.Solution;
            if (mySolution != null)
            {
                if (project == null)
                {
                    myIProject = mySolution.StartupProject;
                    if (myIProject != null)
                    {
                        pointedToCodeModel = myIProject.CodeModel;
                        myCodeModelInternal = (ICodeModelInternal)(pointedToCodeModel);
                        myCodeModelInternal.RaiseGlobalVariableClearedEvent(isDeclared);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both the variable name and the library pointer must be non-null, or the call returns before
    /// the service lookup. If the code model does not recognise the library pointer, the event is
    /// skipped.
    /// </summary>
    internal unsafe static void
    SCodeModel_LibraryVariableAdded(sbyte* variableName, void* parentLibrary, void* project)
    {
        IUserFunctionLibrary myLibrary = null;
        IProject myIProject = null;
        ISolution mySolution = null;
        IApplication myIApplication = null;
        IUserFunctionLibraryInternal myLibraryInternal = null;
        ICodeModelGetLibraryInternal myIPointedToCodeModel = null;

        if (variableName == null)
        {
            return;
        }
        if (parentLibrary == null)
        {
            return;
        }
        myIApplication = (IApplication)ServiceManager.Instance.GetService(typeof(SApplication));
        if (myIApplication != null)
        {
            mySolution = myIApplication.Solution;
            if (mySolution != null)
            {
                if (project == null)
                {
                    myIProject = mySolution.StartupProject;
                    if (myIProject != null)
                    {
                        // Resolving the library from its pointer needs the
                        // ICodeModelGetLibraryInternal view of the code model, the same one used
                        // by SCodeModel_DeleteExternalUserFunction.
                        myIPointedToCodeModel = (ICodeModelGetLibraryInternal)(myIProject.CodeModel);
                        myLibrary = myIPointedToCodeModel.GetUserFunctionLibraryFromPointer((IntPtr)parentLibrary);
                        
                        if (myLibrary != null)
                        {
                            myLibraryInternal = (IUserFunctionLibraryInternal)myLibrary;
                            // The event carries only the variable name; which library holds the
                            // variable is given by the object that raises it.
                            myLibraryInternal.RaiseLibraryVariableAddedEvent(new string(variableName));
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }
        }
    }
}
