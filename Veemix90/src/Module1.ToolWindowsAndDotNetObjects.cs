using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;


using Agilent.Vee;
using Agilent.Vee.Services;
using Agilent.Vee.UIControls;
using Agilent.Vee.VeerunInterop;
using Agilent.Vee.Vee2NetInterop;

using Agilent.Vee.ObjectModel;
using Agilent.Vee.Ide.Services;
using ActiproSoftware.SyntaxEditor;

/// <summary>
/// Interop methods used by VEE
/// </summary>
partial class Module1 
{ 
		
	/// <summary>
	/// Set NidaqAddress
	/// </summary>
    internal static unsafe void SInstrumentManagerInternal_IOInstrSetNidaqAddress(SByte* value)
    {
		IInstrumentManagerInternal imi = null;
		// Each call looks the service up again rather than caching it. When it is not registered,
		// the value is dropped without error.
		imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
		if (imi != null)
			imi.IOInstrSetNidaqAddress(new string(value));
    }
		
	/// <summary>
    /// Get NidaqAddress
	/// </summary>
	internal static unsafe SByte* SInstrumentManagerInternal_IOInstrGetNidaqAddress()
	{
		IInstrumentManagerInternal imi = null;
		SByte* strResult;
		string tmpStr = null;
		// The returned pointer comes from MarshalAndCopyStringToAnsi, so the caller owns it and
		// frees it with the CRT free. It is null when the service is not registered or the address
		// is null.
		imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal)); 
		if (imi != null)
		{
			tmpStr = imi.IOInstrGetNidaqAddress();
			strResult = MarshalAndCopyStringToAnsi(tmpStr);
		}
		else
			strResult = null;

		return strResult;
	}

	/// <summary>
    /// Set NidaqDesc
	/// </summary>
	internal static unsafe void SInstrumentManagerInternal_IOInstrSetNidaqDesc(SByte* value)
	{
		IInstrumentManagerInternal imi = null;
		imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
		if (imi != null)
			imi.IOInstrSetNidaqDesc(new string(value));
	}

	/// <summary>
    /// Get NidaqDesc
	/// </summary>
	internal static unsafe SByte* SInstrumentManagerInternal_IOInstrGetNidaqDesc()
	{
		IInstrumentManagerInternal imi = null;
		SByte* strResult;
		string tmpStr = null;
		// Same ownership rule as the NidaqAddress getter: the caller frees the result, and it is
		// null when no service is registered.
		imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal)); 
		if (imi != null)
		{
			tmpStr = imi.IOInstrGetNidaqDesc();
			strResult = MarshalAndCopyStringToAnsi(tmpStr);
		}
		else
			strResult = null;

		return strResult;
	}

	/// <summary>
    /// SetNidaqLiveMode
	/// </summary>
	internal static void SInstrumentManagerInternal_IOInstrSetNidaqLiveMode(bool value)
	{
		IInstrumentManagerInternal imi = null;
		imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
		if (imi != null)
			imi.IOInstrSetNidaqLiveMode(value);
	}

	/// <summary>
    /// SInstrumentManagerInternal SetDeviceView
	/// </summary>
	internal static void SInstrumentManagerInternal_IOInstrSetDeviceView(bool value)
	{
		IInstrumentManagerInternal imi = null;
		imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
		if (imi != null)
			imi.IOInstrSetDeviceView(value);
	}

	/// <summary>
    /// GetNidaqLiveMode
	/// </summary>
	internal static bool SInstrumentManagerInternal_IOInstrGetNidaqLiveMode()
	{
		IInstrumentManagerInternal imi = null;
		bool boolRes;
		imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
		// Without the service, live mode reads as false.
		if (imi != null)
			boolRes = imi.IOInstrGetNidaqLiveMode();
		else
			boolRes = false;

		return boolRes;
	}

	/// <summary>
	/// IOInstr ShowMessage
	/// </summary>
	internal static unsafe int SInstrumentManagerInternal_RaiseShowMessageBoxEvent(SByte* msg, SByte* title,
												int messageButtons, int icon, int defaultButton)
	{
		IInstrumentManagerInternal imi = null;
		imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
		// When no service is registered, 0 is returned. This differs from
		// IModalBehaviorInternal_ShowMessageBox, which returns -1.
		if (imi != null)
			return imi.RaiseShowMessageBoxEvent(new string(msg), new string(title), messageButtons, icon, defaultButton);
		else
			return 0;
	}

	/// <summary>
    /// IOInstr Enable controls
	/// </summary>
	internal static void SInstrumentManagerInternal_IOInstrEnableFieldControl(int controlEnum, bool enable)
	{
		IInstrumentManagerInternal imi = null;
		imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
		if (imi != null)
			imi.IOInstrEnableFieldControl(controlEnum, enable);
	}

	/// <summary>
    /// IOInstr Show Gateway Selection Dialog
	/// </summary>
	internal static bool SInstrumentManagerInternal_IOInstrShowGatewaySelectionDialog()
	{
		IInstrumentManagerInternal imi = null;
		imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
		// Without the service no dialog is shown, and the result reads as false.
		if (imi != null)
			return imi.IOInstrShowGatewaySelectionDialog();
		else
			return false;
	}


	#region Interface Edit Members ********************


	/// <summary>
    /// Interface Add Bus Type
	/// </summary>
	internal static unsafe void SInstrumentManagerInternal_IOInterfaceEditAddBusType(SByte* type, int value)
	{
		IInstrumentManagerInternal imi = null;
        imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
        if (imi != null)
            imi.IOInterfaceEditAddBusType(new string(type), value);
	}

	/// <summary>
	/// Interface Edit IsEdited
	/// </summary>
	internal static bool SInstrumentManagerInternal_IOInterfaceEditIsEdited()
	{
		IInstrumentManagerInternal imi = null;
        imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
		// Without the service the interface is treated as not edited.
		if (imi != null)
			return imi.IOInterfaceEditIsEdited();
		else
			return false;
	}

	/// <summary>
	/// Interface Edit GetBusType
	/// </summary>
	internal static int SInstrumentManagerInternal_IOInterfaceEditGetBusType()
	{
		IInstrumentManagerInternal imi = null;
        imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService
			(typeof(SInstrumentManagerInternal));
        // -1 means no instrument manager service. It is distinct from any bus type the service
        // returns.
        if (imi != null)
            return imi.IOInterfaceEditGetBusType();
        else
            return -1;
	}

	/// <summary>
	/// Interface Edit GetBoardNumber
	/// </summary>
	internal static int SInstrumentManagerInternal_IOInterfaceEditGetBoardNumber()
	{
		IInstrumentManagerInternal imi = null;
        imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService
			(typeof(SInstrumentManagerInternal));
        // -1 means no instrument manager service.
        if (imi != null)
			return	imi.IOInterfaceEditGetBoardNumber();
        else
            return -1;
	}

	/// <summary>
	/// Interface Edit SetBoardNumber
	/// </summary>
	internal static void SInstrumentManagerInternal_IOInterfaceEditSetBoardNumber(int busType) 
	{
		IInstrumentManagerInternal imi = null;
        imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService
			(typeof(SInstrumentManagerInternal));
        if (imi != null)
            imi.IOInterfaceEditSetBoardNumber(busType);
	}

	/// <summary>
    /// IOInterface Edit GetGateway
	/// </summary>
	internal static unsafe SByte* SInstrumentManagerInternal_IOInterfaceEditGetGateway()
	{
		IInstrumentManagerInternal imi = null;
		SByte* strResult;
		string tmpStr = null;
		// The caller owns and frees the returned buffer. It is null when the service is missing or
		// the gateway is null.
		imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
		if (imi != null)
		{
			tmpStr = imi.IOInterfaceEditGetGateway();
			strResult = MarshalAndCopyStringToAnsi(tmpStr);
		}
		else
			strResult = null;

		return strResult;
	}

	/// <summary>
    /// IOInterface Edit SetGateway
	/// </summary>
	internal static unsafe void SInstrumentManagerInternal_IOInterfaceEditSetGateway(SByte* value)
	{
		IInstrumentManagerInternal imi = null;
		imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
		if (imi != null)
			imi.IOInterfaceEditSetGateway(new string(value));
	}
	#endregion

	#region SDockableInstrumentManagerInternal
	/// <summary>
    /// Close Instrument Manager
	/// </summary>
	internal static void SDockableInstrumentManagerInternal_IOCloseInstrumentManager(bool exitVEE)
	{
		IInstrumentManagerInternal idim = null;
        idim = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
        if (idim != null)
            idim.IOCloseInstrumentManager(exitVEE);
	}

	/// <summary>
    /// Save settings
	/// </summary>
	internal static void SDockableInstrumentManagerInternal_IOSaveSettings()
	{
		IInstrumentManagerInternal idim = null;
		idim = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
		if (idim != null)
			idim.IOSaveSettings();
	}

	/// <summary>
    /// show drag-drop context menu
	/// </summary>
	internal static void SInstrumentManagerInternal_IOShowDragDropContextMenu()
	{
		IInstrumentManagerInternal imi = null;

		imi = (IInstrumentManagerInternal)ServiceManager.Instance.GetService(typeof(SInstrumentManagerInternal));
		if (imi != null)
			imi.IOShowDragDropContextMenu();
	}
	#endregion

	#region SCallStackWindow methods ********************

	/// <summary>
	/// SCallStackWindow RequestAddOneItem --- puts the data into the call stack
	/// </summary>
	internal static unsafe void SCallStackWindow_RequestAddOneItem(SByte* itemString, void* device, bool isActived)
	{
		ICallStackWindow icsw = null;
		
		icsw = (ICallStackWindow)ServiceManager.Instance.GetService(typeof(SCallStackWindow));
		
		if (icsw != null)
		{
			// The device pointer is passed through as an opaque IntPtr and is not dereferenced
			// here.
			IntPtr devPtr = (IntPtr) device;
			icsw.RequestAddOneItem(new string(itemString), devPtr, isActived);
		}
	}

	/// <summary>
	/// SCallStackWindow ShowCallStack
	/// </summary>
	internal static void SCallStackWindow_ShowCallStackWindow()
	{
		ICommandBarManager cbm = null;
		// The window is shown by raising the View.CallStack command, so it goes through the same
		// path as the menu command.
		cbm = (ICommandBarManager)ServiceManager.Instance.GetService(typeof(SCommandBarManager));
		if (cbm != null)
			cbm.RaiseCommand("View.CallStack");
	}
	#endregion

	#region SMruWindowsInternal methods ********************
	/// <summary>
	/// SMruWindowsInternal RemoveAll
	/// </summary>
	internal static void SMruWindowsInternal_RemoveAll()
	{
		IMruWindowsInternal mruWindows = null;
		mruWindows = (IMruWindowsInternal)ServiceManager.Instance.GetService(typeof(SMruWindowsInternal));
		if (mruWindows != null)
			mruWindows.RemoveAll();
	}

	/// <summary>
	/// SMruWindowsInternal Add
	/// </summary>
	internal static unsafe void SMruWindowsInternal_Add(int index, void* aVeeWindowPtr)
	{
		IMruWindowsInternal mruWindows = null;
		mruWindows = (IMruWindowsInternal)ServiceManager.Instance.GetService(typeof(SMruWindowsInternal));
		if (mruWindows != null)
		{
			// The window pointer is passed as an opaque IntPtr, and index is forwarded unchanged.
			IntPtr aVeeWindow = (IntPtr)aVeeWindowPtr;
			mruWindows.Add(index, aVeeWindow);
		}
	}
	#endregion

	#region IModalBehaviorInternal methods
	/// <summary>
	/// Raise modal behavior changed events
	/// </summary>
	internal static void IModalBehaviorInternal_RaiseModalBehavoirChangedEvent(bool isModal)
	{
		IModalBehaviorInternal imb = null;
		imb = (IModalBehaviorInternal)ServiceManager.Instance.GetService(typeof(SModalBehavior));
		if (imb != null)
			imb.RaiseModalBehavoirChangedEvent(isModal);
	}

	/// <summary>
	/// Shows a message box
	/// </summary>
	internal static unsafe int IModalBehaviorInternal_ShowMessageBox(SByte* msg, SByte* title,
			int messageButtons, int icon, int defaultButton)
	{
		IModalBehaviorInternal imb = null;
		imb = (IModalBehaviorInternal)ServiceManager.Instance.GetService(typeof(SModalBehavior));
		// Without the modal-behavior service, -1 is returned, so callers can tell "no dialog
		// shown" apart from a button result.
		if (imb != null)
			return imb.ShowMessageBox(new string(msg), new string(title), messageButtons, icon,
				defaultButton);
		else
			return -1;
	}
	#endregion

	#region SProfilerInternal methods
	/// <summary>
	/// SProfilerInternal SetProfilerData
	/// </summary>
	internal static unsafe void SProfilerInternal_SetProfilerData(SByte* data, int row, int column,
					int image, void* tagUF)
	{
		IProfilerInternal profiler = null;
		profiler = (IProfilerInternal)ServiceManager.Instance.GetService(typeof(SProfilerInternal));
		if (profiler != null)
		{
			// tagUF is passed through as an opaque IntPtr alongside the row and column position.
			IntPtr ptrTagUF = (IntPtr)tagUF;
			profiler.SetProfilerData(new string(data), row, column, image, ptrTagUF);
		}
	}

	/// <summary>
	/// SProfilerInternal RemoveProfilerData
	/// </summary>
	internal static void SProfilerInternal_RemoveProfilerData(int tagDel)
	{
		IProfilerInternal profiler = null;
		profiler = (IProfilerInternal)ServiceManager.Instance.GetService(typeof(SProfilerInternal));
		if (profiler != null)
			profiler.RemoveProfilerData(tagDel);
	}

	/// <summary>
	/// SProfilerInternal UpdateProfilerState
	/// </summary>
	internal static void SProfilerInternal_UpdateProfilerState()
	{
		IProfilerInternal profiler = null;
		profiler = (IProfilerInternal)ServiceManager.Instance.GetService(typeof(SProfilerInternal));
		if (profiler != null)
			profiler.UpdateProfilerState();
	}

	/// <summary>
	/// SProfilerInternal ProfilerClosed
	/// </summary>
	internal static void SProfilerInternal_ProfilerClosed()
	{
		IProfilerInternal profiler = null;
		profiler = (IProfilerInternal)ServiceManager.Instance.GetService(typeof(SProfilerInternal));
		if (profiler != null)
			profiler.ProfilerClosed();
	}

	/// <summary>
	/// SProfilerInternal Highlight last Selected Item
	/// </summary>
	internal static void SProfilerInternal_HighlightLastSelectedItem()
	{
		IProfilerInternal profiler = null;
		profiler = (IProfilerInternal)ServiceManager.Instance.GetService(typeof(SProfilerInternal));
		if (profiler != null)
			profiler.HighlightProfilerLastSelectedItem();
	}
	#endregion

	#region SProgramExplorerInternal methods
	/// <summary>
    /// show right-click context menu
	/// </summary>
	internal static void SProgramExplorerInternal_ShowDragDropContextMenu()
	{
		IProgramExplorerInternal ipei = null;

		ipei = (IProgramExplorerInternal)ServiceManager.Instance.GetService(typeof(SProgramExplorerInternal));
		if (ipei != null)
			ipei.ShowDragDropContextMenu();
	}
	#endregion

	#region SLxiWebBrowserWindow methods
	/// <summary>
	/// Insert URL address
	/// </summary>
	internal static unsafe void SLxiWebBrowserWindow_InsertAddress(SByte* address)
	{
		ILxiWebBrowser ilwb = null;
		ilwb= (ILxiWebBrowser)ServiceManager.Instance.GetService(typeof(SLxiWebBrowserWindow));
		if (ilwb != null)
			ilwb.AddLxiAddress(new string(address));

	}
	#endregion
	//**************************************************************//
	//***************Portal Utilities Interface*********************//
	//**************************************************************//
	#region IPortalUtilities methods
	/// <summary>
	/// Trigger the x-y trace editor to be shown.
	/// </summary>
	internal static unsafe void ShowTraceEditor(void* aTrace, void* aXYDisplay)
	{	
		Form teditor = null;
		// Without a trace there is nothing to edit, so no dialog is shown. The display pointer may
		// still be null.
		if (aTrace == null)
			return;
		IntPtr xydisplay = (IntPtr) aXYDisplay;
		teditor = new DotNetXyTraceEditor((IntPtr) aTrace, xydisplay);
		teditor.StartPosition = FormStartPosition.CenterParent;
		// ShowDialog blocks until the editor closes. A form shown modally is not disposed when it
		// closes, so it is disposed explicitly afterwards.
		teditor.ShowDialog();
		teditor.Dispose();
	}
	#endregion

	#region Vee2Net Related Methods **************
	/// <summary>
	/// Helper method to find out assembly versions.
	/// </summary>
	/// <param name="assemblySimpleName">simple name to find out assembly reference.</param>
	/// <returns>the version of the referenced assembly, or null if it is not found.</returns>
	unsafe internal static string getReferencedAssemblyDisplayName(string assemblySimpleName)
	{
		String veeString = null;

        //
        // Obtain the veeworks runtime info.
        //
		tagASSEMBLYINFO* vwRuntimeInfo = (tagASSEMBLYINFO*)(void*) VeerunNativeMethods.getReferencedAssemblyBySimpleName(assemblySimpleName);
        
		if (vwRuntimeInfo != null)
			veeString = new string(vwRuntimeInfo->szVersion);
		else
			veeString = null;

		return veeString;
	}

    //*************************************************************************//
    //************************Vee2Net Interop**********************************//
    //*************************************************************************//
	#region Vee2Net Interop methods
	/// <summary>
	/// Determines if the .Net type object can be converted to a CLRType.
	/// .Net ToString and String conversion will not be possible if CLRType is object.
	/// </summary>
	/// <param name="pClrTypeIUnknown">.Net type object in an IUnknown*</param>
	/// <param name="isTypeObject">flag indicating if object is Type type.</param>
	/// <returns>true if conversion to a CLRType is possible, else false.</returns>
	unsafe internal static bool IsConvertToClrTypeSupported(IUnknown* pClrTypeIUnknown, bool isTypeObject)
	{
		Vee2Net vee2Net = null;
		bool bRet = false;
		vee2Net = null;
		
		vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		if (vee2Net == null)
			return false;
		
		// Any exception from Vee2Net is reported as "not supported" (false), so it never crosses
		// into native code.
		try
		{
			IntPtr clrTypeObj = (IntPtr) pClrTypeIUnknown;
			bRet = vee2Net.IsConvertToClrTypeSupported(clrTypeObj, isTypeObject);
		}
		catch (System.Exception ex) 
		{
			System.Exception eRep = ex;
			bRet = false;
		}

		return bRet;
	}

	/// <summary>
	/// Determines if the native .Net instance objects implements the specified System.Type interface
	/// </summary>
	/// <param name="pTypeLHS">System.Type of left hand object</param>
	/// <param name="pIUnknownRHS">IUnknown* pointer to native .Net object</param>
	/// <param name="pIDispatchRHS">IDispatch* pointer to native .Net object</param>
	/// <returns>true if native .Net instance object supports the specified System.Type</returns>
	unsafe internal static bool DotNetObjCompareTypes(void* pTypeLHS, IUnknown* pIUnknownRHS, IDispatch* pIDispatchRHS)
	{
		Vee2Net vee2Net = null;
		bool result = false;
		System.Exception eRep = null;
		String str = null;
		vee2Net = null;
		
		vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		if (vee2Net == null)
			return false;
		
		// On an exception the result stays false and the message is only captured locally.
		try
		{
			IntPtr pINETIUnknownRHS = (IntPtr) pIUnknownRHS; 
			IntPtr pINETIDispatchRHS = (IntPtr) pIDispatchRHS; 
			IntPtr pSystemTypeLHS = (IntPtr) pTypeLHS; 	
			result = vee2Net.CompareTypeWithNativeInterface(pSystemTypeLHS, pINETIUnknownRHS, pINETIDispatchRHS);	
		}
		catch (System.Exception ex) 
		{
			eRep = ex;
			str = eRep.Message;
		}

		return result;
	}


	/// <summary>
	/// Gets the instance type from the IUnknown and IDispatch.
	/// </summary>
	/// <param name="pszDeclaredType"> translated from System.Type.ToString()</param>
	/// <param name="pszReflectionType"> translated from System.Type.AssemblyQualifiedName</param>
	/// <param name="pIUnknown">IUnknown* pointer of native .Net object</param>
	/// <param name="pIDispatch">IDispatch* pointer of native .Net object</param>
	/// <returns>Returns the symbolic string of a type</returns>
	unsafe internal static sbyte* DotNetObjGetTypeName(sbyte* pszDeclaredType, sbyte* pszReflectionType, IUnknown* pIUnknown, IDispatch* pIDispatch)
	{
		Vee2Net vee2Net = null;
		String str = null;
		vee2Net = null;
		
		vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		if (vee2Net == null)
			return null;
		
		str = null;
		// On an exception str stays null, and the caller gets a null pointer instead of a type
		// name.
		try
		{
			IntPtr pINETIUnknownRHS = (IntPtr) pIUnknown; 
			IntPtr pINETIDispatchRHS = (IntPtr) pIDispatch; 
			str = vee2Net.GetTypeNameFromNativeInterface(new string(pszDeclaredType), new string(pszReflectionType), pINETIUnknownRHS, pINETIDispatchRHS );
		}
		catch (System.Exception ex)
		{
			System.Exception e = ex;
		}

		// A non-null result is a malloc buffer that the native caller must free. An empty name
		// still returns a one-byte "" buffer.
		if (str != null)
			return MarshalAndCopyStringToAnsi(str);
		else
			return null;
	}

	/// <summary>
	/// Gets the IUnknown* pointer from a System.Type
	/// </summary>
	/// <param name="pType">an instance of System.Type</param>
	/// <returns>IUnknown* of System.Type</returns>
	unsafe internal static IUnknown* GetIUnknownFromDotNetType(void* pType)
	{
		Vee2Net vee2Net = null;
		IntPtr pSysTypeIUnknown = IntPtr.Zero;
		vee2Net = null;

		if (pType == null)	    
			return null;
		
		vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		if (vee2Net == null)
			return null;
		
		try
		{
			IntPtr pSysType = (IntPtr) pType; 
			pSysTypeIUnknown = vee2Net.GetIUnknownFromType(pSysType);
		}
		catch (System.Exception ex)
		{
			System.Exception e = ex;
		}

		// A zero pointer from Vee2Net or an exception both map to a null IUnknown*.
		if (pSysTypeIUnknown != IntPtr.Zero)
			return (IUnknown*) pSysTypeIUnknown.ToPointer();
		else
			return null;
	}

	/// <summary>
	/// Clean up Vee2Net.
	/// </summary>
	internal static void Vee2NetWrapperReleaseVee2NetObject()
	{
		// This releases the shared Vee2Net object held by the global wrapper. Later
		// GetVee2NetObject calls may return null, and the wrappers above then return their default
		// values.
		Vee2NetWrapper.g_vee2NetWrapper.ReleaseVee2NetObject();
	}

	/// <summary>
	/// Sets the application base directory used by AppBaseDir property.
	/// </summary>
	/// <param name="appBaseDir">path of executable</param>
	internal static unsafe void Vee2NetWrapperSetAppBaseDir(sbyte* appBaseDir)
	{
		// A null pointer becomes an empty base directory string.
		Vee2NetWrapper.g_vee2NetWrapper.SetAppBaseDir(new string(appBaseDir));
	}

	/// <summary>
	/// Cast a COM object into a System.Type object.
	/// </summary>
	/// <param name="pIUnknown">Pointer to the COM object</param>
	/// <param name="type">System.Type object</param>
	unsafe internal static bool CastComObjToDotNetObj(IUnknown* pIUnknown, void* type)
	{
		Vee2Net vee2Net = null;
		vee2Net = null;
		vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		if (vee2Net == null)
			return false;
		
		// Unlike the other Vee2Net wrappers here, this call has no try/catch, so its exceptions
		// reach the caller.
		IntPtr sysType = (IntPtr) type;
		IntPtr pINETIUnknownRHS = (IntPtr) pIUnknown;
		
		return vee2Net.CastComObjToDotNetObj(pINETIUnknownRHS, sysType);		
	}
	#endregion
	#endregion
	//*************************************************************************//
	//******************Vee2NetWrapper Interop methods*************************//
	//*************************************************************************//
	#region Vee2NetWrapper Interop methods
	internal static void dotnetApplicationDoEvents()
	{ 
		// DoEvents processes queued window messages before returning, so handlers can re-enter
		// managed or native code during this call.
		Application.DoEvents();
	}

	/// <summary>
    /// Application Exit
	/// </summary>
	internal static void dotnetApplicationExit()
	{ 
		// Application.Exit asks message loops to end and forms to close, then returns. It does not
		// terminate the process itself.
		Application.Exit(); 
	}

	#endregion
	//*************************************************************************//
	//******************Title-scope utility methods****************************//
	//*************************************************************************//
	#region Title-scope utility methods
	/// <summary>
	/// It allocates space for 'managedString', converts 'managedString' to Ansi, 
	/// copies to buffer and frees the original managed buffer.
	/// OutOfMemoryException is exception from calloc or malloc.
	/// </summary>
	/// <param name="managedStr">
	/// input managed string. could be null or empty.
	/// </param>
	/// <returns>pointer to the allocated Ansi copy, or null if managedStr is null.</returns>
	unsafe internal static sbyte* MarshalAndCopyStringToAnsi(string managedStr)
	{
		// The buffer returned to native code comes from the C runtime malloc, not from the HGlobal
		// block, so the caller releases it with the CRT free. Example: "abc" gives strlen 3, so 4
		// bytes are allocated and the terminator is copied too.
		sbyte* result = null;
		if (!String.IsNullOrEmpty(managedStr))
		{
			IntPtr ptrToManagedMemory = Marshal.StringToHGlobalAnsi(managedStr);
			if (ptrToManagedMemory != IntPtr.Zero )
			{
				sbyte* ptrToBuffer = (sbyte*)ptrToManagedMemory.ToPointer();
				int bufferLength = (int)strlen( ptrToBuffer );
				result = (sbyte*)malloc( (uint)bufferLength + 1 );
				if (result == null) throw new OutOfMemoryException();
				strcpy_s(result, (uint)bufferLength + 1, ptrToBuffer);
				// The HGlobal block from StringToHGlobalAnsi is only a temporary; it is freed once
				// its bytes have been copied into the malloc buffer.
				Marshal.FreeHGlobal( ptrToManagedMemory );
			}
		}
		else if (managedStr != null)  //Empty string, but not Null
		{
			result = (sbyte*)calloc( 1, 1 );
			if (result == null) throw new OutOfMemoryException();
		}
		return result;
	}

	/// <summary>
	/// It converts 'managedString' to Ansi, 
	/// copies it to buffer and frees the original managed buffer.
	/// </summary>
	/// <param name="managedStr">
	/// input managed string. could be null or empty.
	/// </param>
	/// <param name="buffer">
	/// Pointer to unmanaged string buffer
	/// </param>
	/// <param name="bufferLength">
	/// buffer length
	/// </param>
	unsafe internal static void MarshalAndCopyStringToAnsiBuffer(string managedStr, sbyte* buffer, int bufferLength)
	{
		sbyte* result = null;
		if (!String.IsNullOrEmpty(managedStr))
		{
			int iStringLength = managedStr.Length;  

			IntPtr ptrToManagedMemory = Marshal.StringToHGlobalAnsi(managedStr);
			if (ptrToManagedMemory != IntPtr.Zero )
			{
				sbyte* ptrToBuffer = (sbyte*)ptrToManagedMemory.ToPointer();
				// At most bufferLength - 1 characters are copied, which always leaves room for the
				// terminator, and longer strings are cut short. Example: bufferLength 8 and
				// "abcdefghij" gives "abcdefg" plus the terminator.
				strncpy_s(buffer, (uint)bufferLength, ptrToBuffer, (uint)bufferLength - 1);

				Marshal.FreeHGlobal( ptrToManagedMemory );
			}
		}
		else if (managedStr != null && bufferLength > 0)  //Empty string, but not Null
		{
			*buffer = 0;
		}
	}

	/// <summary>
	/// This function is wrapped by DebugWriteLine in VEE.
	/// </summary>
	/// <param name="pszMessage">pointer to message</param>
	unsafe internal static void DebugWriteLine(sbyte* pszMessage)
	{
		String message = null;
		message = new String(pszMessage);
	}

	/// <summary>
	/// The pointer is the IntPtr form of a GCHandle. Freeing it lets the target be collected, so
	/// the handle must not be used again after this call. A null pointer is ignored.
	/// </summary>
	unsafe internal static void ReleaseDotNetObject(void* obj)
	{
		if (obj == null)
			return;
		
		System.IntPtr aIntPtr = (System.IntPtr)obj;
		GCHandle a_GCHandle = (GCHandle)aIntPtr;
		a_GCHandle.Free();
	}

	/// <summary>
	/// Returns the handle of .Net window.
	/// </summary>
	/// <param name="aDotNetControl">A .Net control.</param>
	/// <returns>A pointer to .Net window handle.</returns>
	unsafe internal static void* GetDotNetWindowHandle(void* aDotNetControl)
	{
		if (aDotNetControl == null) return null;
		void* hWnd;
		object target = null;
		// The pointer is a GCHandle whose target should be a Control. Reading Handle makes the
		// control create its window if it has none yet. A null target or a failed cast returns
		// null instead of throwing into native code.
		GCHandle a_GCHandle = (GCHandle)(IntPtr)aDotNetControl;
		target = a_GCHandle.Target;
		try
		{
			if (target != null) hWnd = ((Control) target).Handle.ToPointer();
			else hWnd = null;
		}
		catch (Exception)
		{
			hWnd = null;
		}
		return hWnd;
	}

	/// <summary>
	/// Sets the bounding rectangle of a textbox.
	/// </summary>
	/// <param name="aTextBox">Pointer to a textbox</param>
	/// <param name="x">Integer x of top left rectangle corner</param>
	/// <param name="y">Integer y of top left rectangle corner</param>
	/// <param name="width">With of rectangle in pixels</param>
	/// <param name="height">Height of rectangle in pixels</param>
	unsafe internal static void SetDotNetWindowBounds(void* aTextBox, int x, 
		int y, int width, int height)
	{
		object target = null;
		// The target is cast to Control inside the try, so a null target or a target that is not a
		// control is silently ignored.
		if (aTextBox == null) return;
		GCHandle a_GCHandle = (GCHandle)(IntPtr)aTextBox;
		target = a_GCHandle.Target;
		try
		{
			((Control) target).SetBounds(x, y, width, height);
		}
		catch (Exception)
		{
			// Do nothing. Move on.
		}
	}

	/// <summary>
	/// Sets the font of a .Net window.
	/// </summary>
	/// <param name="aDotNetWindow">Pointer to a .Net window</param>
	/// <param name="hFont">Handle of the font</param>
	unsafe internal static void SetDotNetWindowFont(void* aDotNetWindow, void* hFont)
	{
		Control ctlWindow;
		Font fnWindow;
		object target = null;
		fnWindow = null;
		ctlWindow = null;
		if (aDotNetWindow == null) return;
		GCHandle a_GCHandle = (GCHandle)(IntPtr)aDotNetWindow;
		target = a_GCHandle.Target;
		IntPtr ptrHFont = (IntPtr)hFont;
		// Font.FromHfont builds a managed Font from the GDI handle. The handle stays owned by the
		// caller. This call is outside the try, so its exceptions reach the caller.
		fnWindow = Font.FromHfont(ptrHFont);
		try
		{
			ctlWindow = (Control)target;
			ctlWindow.Font = fnWindow;
		}
		catch (Exception)
		{
			// Not a control: release the unused font and move on.
			fnWindow.Dispose();
		}
	}

	/// <summary>
	/// Frees the memory pointed to by a System.Runtime.InteropServices.GCHandle.IntPtr from Alloc().
	/// </summary>
	/// <param name="voidPtrFromGCHandleAlloc">
	/// A pointer to a System.Runtime.InteropServices.GCHandle.IntPtr struct.
	/// </param>
	unsafe internal static void ReleaseWWGCHandlePointer(void* voidPtrFromGCHandleAlloc)
	{
		// Unlike ReleaseDotNetObject, a null pointer here is an error rather than a no-op.
		if (voidPtrFromGCHandleAlloc == null) throw new System.ArgumentNullException("voidPtrFromGCHandleAlloc");
		IntPtr a_IntPtr = (IntPtr)voidPtrFromGCHandleAlloc;
		GCHandle a_GCHandle = (GCHandle)a_IntPtr;
		a_GCHandle.Free();
	}
	#endregion
	#region Watch Window Methods

	/// <summary>
	/// Call Method WatchWindowDeleteAllValuesFromTreeView
	/// </summary>
	internal static void WatchWindowDeleteAllValuesFromTreeView(int aTreeGridView)
	{
		IWatchWindowInternal iwwi = null;
		iwwi = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));
        if (iwwi != null)
            iwwi.DeleteAllValuesFromTreeView(aTreeGridView);
	}

    /// <summary>
	/// Call method WatchWindowTreeViewExpandNode
    /// </summary>
	unsafe internal static void WatchWindowTreeViewExpandNode(int aTreeGridView, void* aTreeNode)
	{
		IWatchWindowInternal iwwi = null;
		iwwi = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));
        if (iwwi != null)
        {
			// The tree node pointer is forwarded as an opaque IntPtr.
			IntPtr aPTreeNode = (IntPtr) aTreeNode;
            iwwi.ExpandNode(aTreeGridView,aPTreeNode);
        }	
	}    
	


	#region SWatchWindow methods

	/// <summary>
	/// Call Method WatchWindowTreeGridViewDeleteRootNodeNamed
	/// </summary>
	unsafe internal static void WatchWindowTreeGridViewDeleteRootNodeNamed(int aTreeGridView, sbyte* nodeName)
	{
		IWatchWindowInternal iwwi = null;
        iwwi = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));
        if (iwwi != null)
            iwwi.DeleteRootNodeNamed(aTreeGridView, new string(nodeName));
	}

    //***************************************//
	unsafe internal static int WatchWindowGetNumberChildNodes(void* aTreeNode)
	{
		IWatchWindowInternal iwwi = null;
		iwwi = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));
        // Without the watch window service, the node is reported as having no children.
        if (iwwi != null)
        {
			IntPtr aPTreeNode = (IntPtr) aTreeNode;
			return	iwwi.GetNumberChildNodes(aPTreeNode);
        }	
		else
			return 0;
	}
	#endregion  // SWatchWindow methods
	
	#region SSimpleTreeGridView methods
	/// <summary>
	/// Call Method WatchWindowModifyTreeNode
	/// </summary>
	unsafe internal static void WatchWindowModifyTreeNode(void* aTreeNode, 
					sbyte* newValue, sbyte* newType, bool newReadOnly)
	{
		IWatchWindowInternal iwwi = null;
		iwwi = (IWatchWindowInternal)ServiceManager.Instance.GetService(typeof(SWatchWindowInternal));
        if (iwwi != null)
        {
			// A null value or type pointer becomes an empty string.
			IntPtr aPTreeNode = (IntPtr) aTreeNode;
            iwwi.ModifyTreeNode(aPTreeNode, new string(newValue), new string(newType), newReadOnly);
        }	
    }

	#endregion // SSimpleTreeGridView methods

	#endregion //Watch Window	
}
