/*
 * Static entry points through which native code drives managed preferences, user settings, dialog,
 * combo box, event sink and formula box objects, passing raw pointers and ANSI strings across the
 * boundary. Managed objects cross as opaque pointers made from GCHandle values: the create
 * functions allocate a handle and return it, and later calls turn the pointer back into a GCHandle
 * and cast its Target. Event sinks follow a fixed order: dotNetEventNew, then Connect, Disconnect
 * or AddEventHandlers, then dotNetEventDelete, which frees the handle. The reference dialog
 * functions take no handle and all act on the single instance returned by
 * DotNetCOMDialog.GetInstance.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Agilent.Vee.UIControls;
using Agilent.Vee.Ide.Dialogs;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.Services;
using Agilent.Vee.VeerunInterop;


internal partial class Module1
{
/********************************************************************
**************************  PreferencesHook  ************************
********************************************************************/
internal static unsafe int GetHelpFilePath(void* controlPtr, sbyte * path, int bufferLength) 
{
    // Returns the help path length and, when path is not null, also copies the text, so a native
    // caller can call once with null to size a buffer and again to fill it; for example a
    // 12-character path returns 12 both times.
    string helpFilePath = null;
    int ret = 0;

	DefaultPreferencesDialog dialog = null;
	object ptr = null;
    
    // The explicit conversion rebuilds the GCHandle from the raw pointer; a zero pointer makes
    // this throw InvalidOperationException rather than reach the null check below.
    GCHandle gch = (GCHandle)(IntPtr)controlPtr;
    ptr = gch.Target;
    if (ptr != null)
	{
		// The cast throws InvalidCastException if the handle holds anything other than a
		// DefaultPreferencesDialog.
		dialog = (DefaultPreferencesDialog)ptr;
		if (dialog != null)
		{
			helpFilePath = dialog.HelpFilePath;
			if (helpFilePath != null)
			{
				// The length counts UTF-16 characters of the managed string; a null path leaves
				// ret at 0.
				ret = helpFilePath.Length;
			}
			if (path != null)
			{
				// The copy is bounded by bufferLength, which is passed through unchanged from the
				// caller.
				MarshalAndCopyStringToAnsiBuffer(helpFilePath, path, bufferLength);
			}
			return ret;
		}
	}
    return ret;
}

/********************************************************************/
internal static unsafe void SetHelpFilePath(void* controlPtr,  sbyte* path)
{
     DefaultPreferencesDialog dialog = null;
	  object ptr = null;


      // Same handle-to-dialog lookup as GetHelpFilePath; the native string is read up to its
      // terminating zero and converted with the system ANSI code page.
      GCHandle gch = (GCHandle)(IntPtr)controlPtr;
      ptr = gch.Target;
      if (ptr != null)
	  {
	    dialog = (DefaultPreferencesDialog)ptr;
		if (dialog != null)
		{
         dialog.HelpFilePath = new string(path);
		}
	  }
}

/********************************************************************/
internal static unsafe int GetDotNetHelpResourcesType(void* controlPtr)
{
    DefaultPreferencesDialog dialog = null;
		 object ptr = null;

	 // The enum value is returned as its underlying int; 0 is also returned when the handle has no
	 // target, so callers cannot tell that case from an enum member whose value is 0.
	 GCHandle gch = (GCHandle)(IntPtr)controlPtr;
     ptr = gch.Target;
     if (ptr != null)
	 {
	    dialog = (DefaultPreferencesDialog)ptr;
		if (dialog != null)
		{
		  return (int)dialog.DotNetHelpResourcesType;
		}
	 }
    return 0;
}

/********************************************************************/
internal static unsafe void SetDotNetHelpResourcesType(void* controlPtr, int resourcesType)
{
     DefaultPreferencesDialog dialog = null;
	 object ptr = null;

	  GCHandle gch = (GCHandle)(IntPtr)controlPtr;
      ptr = gch.Target;
      if (ptr != null)
	  {
	    dialog = (DefaultPreferencesDialog)ptr;
		if (dialog != null)
		{
         // The int is cast straight to the enum without a range check, so a number outside the
         // defined members is stored as is.
         dialog.DotNetHelpResourcesType = 
		    (DefaultPreferenceUserControl.HelpResourcesType)resourcesType;
		}
	  }
}

/********************************************************************
**********************  SUserSettings  ******************************
********************************************************************/
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool SUserSettings_PreferenceSettingExists(sbyte* name)
{
	// The settings service is looked up by the SUserSettings type and used through IUserSettings;
	// when the service is absent the function reports false.
	IUserSettings userSettings = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
	bool ret = false;
	if (userSettings != null)
		ret = userSettings.SettingExists(UserSettingSection.Preferences, new string(name));
	return ret;
}

/********************************************************************/
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool SUserSettings_ReadPreferenceSettingBool(sbyte* name, [MarshalAs(UnmanagedType.U1)] bool defValue)
{
	// When the settings service is missing the result is false regardless of defValue; defValue is
	// only used by Read when the service exists.
	IUserSettings userSettings = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
	bool ret = false;
	string strName;
	if (userSettings != null)
	{
		strName = new string(name);
		ret = userSettings.Read<bool>(UserSettingSection.Preferences, strName, defValue);
	}
	return ret;
}

/********************************************************************/
internal static unsafe void SUserSettings_WritePreferenceSettingBool(sbyte* name, [MarshalAs(UnmanagedType.U1)] bool value)
{
	// With no settings service the write is silently dropped.
	IUserSettings userSettings = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
	if (userSettings != null)
		userSettings.Write<bool>(UserSettingSection.Preferences, new String(name), value);
}

/********************************************************************/
internal static unsafe int SUserSettings_ReadPreferenceSettingString(sbyte* name, sbyte* buffer, int bufferLength)
{
	// Uses the same two-call pattern as GetHelpFilePath: the returned count is the string length,
	// and text is copied only when buffer is not null.
	IUserSettings userSettings = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
	string strBuffer = null;
	int ret = 0;
	if (userSettings != null)
	{
		strBuffer = userSettings.Read<string>(UserSettingSection.Preferences, new string(name));
		ret = strBuffer.Length;
		if (buffer != null)
			MarshalAndCopyStringToAnsiBuffer(strBuffer, buffer, bufferLength);
	}
	return ret;
}

/********************************************************************/
internal static unsafe int SUserSettings_ReadPreferenceSettingInt(sbyte* name)
{
	IUserSettings userSettings = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
	// -1 is the result only when the service is missing; a present service's Read result is
	// returned unchanged.
	int ret = -1;
	if (userSettings != null)
		ret = userSettings.Read<int>(UserSettingSection.Preferences, new string(name));
	return ret;
}

/********************************************************************/
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool SUserSettings_ReadPreferenceSettingExecMode(sbyte* name, int* compatMode)
{
	// The mode is read only after SettingExists confirms the key, so *compatMode is written only
	// on success and keeps the caller's value when false is returned.
	IUserSettings userSettings = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
	if (userSettings != null)
	{
		if (userSettings.SettingExists(UserSettingSection.Preferences, new string(name)))
		{
		  // The name string is built twice, once for the check and once for the read; both come
		  // from the same native pointer.
		  ExecutionMode mode = userSettings.Read<ExecutionMode>(UserSettingSection.Preferences, new string(name));
		  *compatMode = VeeConstants.ConvertExecutionModeToShort(mode);

			// The ExecutionMode is converted by VeeConstants.ConvertExecutionModeToShort and the
			// result widened into the int the caller supplied.
			return true;
		}
		else
			return false;
	}
	else
		return false;
}


/********************************************************************/
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool SUserSettings_ReadPreferenceSettingTriggerMode(sbyte* name, int* intValue)
{
	// Same exists-then-read pattern as the execution mode reader, but the enum is stored by a
	// plain int cast with no conversion table.
	IUserSettings userSettings = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
	if (userSettings != null)
	{
		if (userSettings.SettingExists(UserSettingSection.Preferences, new string(name)))
		{
			DefaultPreferenceUserControl.TriggerMode mode = userSettings.Read<DefaultPreferenceUserControl.TriggerMode>(UserSettingSection.Preferences, new string(name));
			*intValue = (int)mode;
			return true;
		}
		else
			return false;
	}
	else
		return false;
}

/********************************************************************/
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool SUserSettings_ReadPreferenceSettingNumberFormat(sbyte* name, int* intValue)
{
	// Writes the NumberFormat enum's underlying value to *intValue only when the key exists;
	// otherwise returns false and leaves it untouched.
	IUserSettings userSettings = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
	if (userSettings != null)
	{
		if (userSettings.SettingExists(UserSettingSection.Preferences, new string(name)))
		{
			DefaultPreferenceUserControl.NumberFormat mode = userSettings.Read<DefaultPreferenceUserControl.NumberFormat>(UserSettingSection.Preferences, new string(name));
			*intValue = (int)mode;
			return true;
		}
		else
			return false;
	}
	else
		return false;
}

/********************************************************************/
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool SUserSettings_ReadPreferenceSettingRealFormat(sbyte* name, int* intValue)
{
	// Identical pattern for RealFormat: true plus the enum's int value when present, false with no
	// write otherwise.
	IUserSettings userSettings = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
	if (userSettings != null)
	{
		if (userSettings.SettingExists(UserSettingSection.Preferences, new string(name)))
		{
			DefaultPreferenceUserControl.RealFormat mode = userSettings.Read<DefaultPreferenceUserControl.RealFormat>(UserSettingSection.Preferences, new string(name));
			*intValue = (int)mode;
			return true;
		}
		else
			return false;
	}
	else
		return false;
}

/********************************************************************/
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool SUserSettings_ReadPreferenceSettingHelpResourcesType(sbyte* name, int* intValue)
{
	// Reads the help resources type with the same exists check; the int produced here matches what
	// SetDotNetHelpResourcesType casts back into the enum.
	IUserSettings userSettings = (IUserSettings)ServiceManager.Instance.GetService(typeof(SUserSettings));
	if (userSettings != null)
	{
		if (userSettings.SettingExists(UserSettingSection.Preferences, new string(name)))
		{
			DefaultPreferenceUserControl.HelpResourcesType mode = 
				userSettings.Read<DefaultPreferenceUserControl.HelpResourcesType>(
				UserSettingSection.Preferences, 
				new string(name));
			*intValue = (int)mode;
			return true;
		}
		else
			return false;
	}
	else
		return false;
}


/********************************************************************
**********************  DotNetComboBox  *****************************
********************************************************************/
/********************************************************************/
internal static unsafe void* DotNetComboBoxCreate(void** pHandle, void* parentHandle, void* viewId, int a, int b, int c, int d)
{
	// The four ints are handed unchanged to the DotNetComboBox constructor together with the
	// parent window and view id pointers.
	DotNetComboBox comboBox = null;
    
	comboBox = new DotNetComboBox((IntPtr)viewId, (IntPtr)parentHandle, a, b, c, d);

    *pHandle = comboBox.Handle.ToPointer();
    
    // A normal GCHandle keeps the combo box reachable by the garbage collector while native code
    // holds only the returned pointer; the window handle written to *pHandle is a separate value
    // for native window calls.
    GCHandle gch = GCHandle.Alloc(comboBox);
	
    return ((IntPtr)gch).ToPointer();
}

/********************************************************************/
internal static unsafe void DotNetComboBoxClearAllValues(void* aComboBox)
{
    // A null pointer is rejected before the try block, so this ArgumentNullException reaches the
    // caller while other failures below are swallowed.
    if (aComboBox == null)
        throw new ArgumentNullException("aComboBox");
    
	DotNetComboBox dnnComboBox = null;
    
	// Any exception from the handle conversion, a wrong target type or the Items call is caught
	// and ignored, leaving the list unchanged.
	try
	{
		object ptr = null;
		GCHandle gch = (GCHandle)(IntPtr)aComboBox;
		ptr = gch.Target;
		dnnComboBox = (DotNetComboBox)ptr;
		dnnComboBox.Items.Clear();
    }
	catch(Exception)
	{
	}
}

/********************************************************************/
internal static unsafe void DotNetComboBoxAddValue(void* aComboBox, 
    sbyte* text)
{
    // Both arguments are checked up front; only the null checks surface as exceptions.
    if (aComboBox == null)
        throw new ArgumentNullException("aComboBox");

    if (text == null)
        throw new ArgumentNullException("text");

	DotNetComboBox dnnComboBox = null;
	string stringText = null;

	try
	{
		object ptr = null;

		GCHandle gch = (GCHandle)(IntPtr)aComboBox;
		ptr = gch.Target;
		dnnComboBox = (DotNetComboBox)ptr;
		stringText = new String(text);
		// Each call appends one item, so adding the same text twice produces two entries.
		dnnComboBox.Items.Add(stringText);
    }
	catch(Exception)
	{
	}
}

/********************************************************************/
internal static unsafe void DotNetComboBoxSetCurrentValue(void* aComboBox, sbyte* text)
{
    // Unlike DotNetComboBoxAddValue, text is not checked for null here.
    if (aComboBox == null)
        throw new ArgumentNullException("aComboBox");

	DotNetComboBox dnnComboBox = null;
	string stringText = null;

	try
	{
		object ptr = null;

		GCHandle gch = (GCHandle)(IntPtr)aComboBox;
		ptr = gch.Target;
		dnnComboBox = (DotNetComboBox)ptr;
		stringText = new String(text);
		// Selection is set by value: the new string is compared against the items already added.
		dnnComboBox.SelectedItem = stringText;
    }
	catch(Exception)
	{
	}
}

/********************************************************************/
internal static unsafe void DotNetComboBoxSetReadonly(void* aComboBox, [MarshalAs(UnmanagedType.U1)] bool readOnly)
{
	if (aComboBox == null)
        throw new ArgumentNullException("aComboBox");

    DotNetComboBox dnnComboBox = null;

    object ptr = null;

	// The handle conversion sits outside the try block, so an invalid pointer here throws instead
	// of being ignored.
	GCHandle gch = (GCHandle)(IntPtr)aComboBox;
	ptr = gch.Target;

	try
	{
	    dnnComboBox = (DotNetComboBox)ptr;
	    // Read-only is expressed by disabling the whole control, so readOnly true sets Enabled to
	    // false.
	    dnnComboBox.Enabled = !(readOnly);
    }
	catch(Exception)
	{
	}
}

/********************************************************************/
internal static unsafe void SetDotNetComboBoxBackgroundColor(void* aComboBox, int r, int g, int b)
{
	if (aComboBox == null)
        throw new ArgumentNullException("aComboBox");

    DotNetComboBox dnnComboBox = null;

    object ptr = null;

	Color color;

	// As in DotNetComboBoxSetReadonly, conversion errors from the handle escape, while errors
	// inside the try are swallowed.
	GCHandle gch = (GCHandle)(IntPtr)aComboBox;
	ptr = gch.Target;

	try
	{
	    dnnComboBox = (DotNetComboBox)ptr;
		// FromArgb with three components gives an opaque colour; a component outside 0 to 255,
		// such as r = 300, throws ArgumentException, which the catch below ignores, so the colour
		// stays as it was.
		color = Color.FromArgb(r,g,b);
	    dnnComboBox.BackColor = color;
    }
	catch(Exception)
	{
	}
}

/********************************************************************
***********************  DotNetCOMDialog  ***************************
********************************************************************/
internal static unsafe void AddDotNetReferences(sbyte* dotNetReferenceName, void* tagReference)
{
	// The native tag pointer is passed through as an IntPtr and stored with the reference name by
	// the dialog.
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;
	dnnObject.AddDotNetReferences(new String(dotNetReferenceName), (IntPtr)tagReference);
}

/********************************************************************/
internal static unsafe void  AddCOMReferences(sbyte* COMReferenceName, void* tagReference)
{
	// Same as AddDotNetReferences but for COM references on the shared dialog instance.
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;
	dnnObject.AddCOMReferences(new String(COMReferenceName), (IntPtr)tagReference);
}

/********************************************************************/
internal static unsafe void SelectDotNetNewReference(sbyte* dotNetNewReferenceName)
{
	// Selection acts on the one dialog from GetInstance; there is no handle, so all callers share
	// its state.
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;
	dnnObject.SelectDotNetNewReference(new String(dotNetNewReferenceName));
}

/********************************************************************/
internal static unsafe void SelectCOMNewReference(sbyte* COMNewReferenceName)
{
	// COM counterpart of SelectDotNetNewReference.
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;
	dnnObject.SelectCOMNewReference(new String(COMNewReferenceName));
}

/********************************************************************/
internal static int  GetDotNetListViewItemsSize()
{
	// Returns the dialog's DotNetListViewItemsSize value as is.
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;
	return dnnObject.DotNetListViewItemsSize;
}

/********************************************************************/
internal static int GetCOMListViewItemsSize()
{
	// Returns the dialog's COMListViewItemsSize value as is.
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;
	return dnnObject.COMListViewItemsSize;
}

/********************************************************************/
internal static void EnableDotNetTab()
{
	// Forwards to the shared dialog with no arguments.
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;
	dnnObject.EnableDotNetTab();
}

/********************************************************************/
internal static void EnableCOMTab()
{
	// Forwards to the shared dialog with no arguments.
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;
	dnnObject.EnableCOMTab();
}

/********************************************************************/
internal static unsafe void MoveToDotNetSelectedItemsListView(sbyte* dotNetSelectedItemName)
{
	// The item is identified only by its name string.
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;
	dnnObject.MoveToDotNetSelectedItemsListView(new String(dotNetSelectedItemName));
}

/********************************************************************/
internal static unsafe void MoveToCOMSelectedItemsListView(sbyte* comSelectedItemName, void* tagReference)
{
	// For COM items the tag pointer travels along with the name, as in AddCOMReferences.
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;
	dnnObject.MoveToCOMSelectedItemsListView(new String(comSelectedItemName), (IntPtr)tagReference);
}

/********************************************************************/
internal static unsafe void UpdateDotNetGroupboxTitle (sbyte* text)
{
	// This and the label update functions below each convert one native string and pass it to the
	// matching setter on the shared dialog.
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateDotNetGroupboxTitle(new String(text));
}

/********************************************************************/
internal static unsafe void UpdateDotNetLabelLocation(sbyte* text) 
{
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateDotNetLabelLocation(new String(text));
}

/********************************************************************/
internal static unsafe void UpdateDotNetLabelVersion(sbyte* text) 
{
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateDotNetLabelVersion(new String(text));
}

/********************************************************************/
internal static unsafe void UpdateDotNetLabelCulture(sbyte* text) 
{
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateDotNetLabelCulture(new String(text));
}

/********************************************************************/
internal static unsafe void UpdateDotNetLabelPublicToken(sbyte* text) 
{
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateDotNetLabelPublicToken(new String(text));
}

/********************************************************************/
internal static unsafe void UpdateCOMGroupboxTitle (sbyte* text)
{
	// COM-side label updates mirror the .NET ones above, each forwarding one converted string.
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateCOMGroupboxTitle(new String(text));
}

/********************************************************************/
internal static unsafe void UpdateCOMLabelLocation(sbyte* text) 
{
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateCOMLabelLocation(new String(text));
}

/********************************************************************/
internal static unsafe void UpdateCOMLabelPrimaryInteropTitle(sbyte* text) 
{
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateCOMLabelPrimaryInteropTitle(new String(text));
}

/********************************************************************/
internal static unsafe void UpdateCOMLabelPrimaryInterop(sbyte* text) 
{
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateCOMLabelPrimaryInterop(new String(text));
}

/********************************************************************/
internal static unsafe void UpdateCOMLabelVersionTitle(sbyte* text)
{
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateCOMLabelVersionTitle(new String(text));
}

/********************************************************************/
internal static unsafe void UpdateCOMLabelVersion(sbyte* text) 
{
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateCOMLabelVersion(new String(text));
}

/********************************************************************/
internal static unsafe void UpdateCOMLabelLanguage(sbyte* text) 
{
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateCOMLabelLanguage(new String(text));
}

/********************************************************************/
internal static unsafe void UpdateCOMLabelClsid(sbyte* text) 
{
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateCOMLabelClsid(new String(text));
}

/********************************************************************/
internal static unsafe void UpdateCOMLabelCulture(sbyte* text) 
{
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateCOMLabelCulture(new String(text));
}

/********************************************************************/
internal static unsafe void UpdateCOMLabelPublicToken(sbyte* text)
{
	DotNetCOMDialog dnnObject = null;
	dnnObject = DotNetCOMDialog.GetInstance;

	dnnObject.UpdateCOMLabelPublicToken(new String(text));
}


/********************************************************************
**************************  DotNetEvent  ****************************
********************************************************************/
internal static unsafe void* dotNetEventNew(sbyte * pszVarName, void* idNPort, void* pAssemTypeInfopType, void* pIUnknown, 
                            int nEventHandlers, sbyte** eventHandlerNames)
{
	// eventHandlerNames must point to at least nEventHandlers string pointers; a count of 0 yields
	// an empty array, and a negative count makes the array allocation throw.
	string strVarName = null;
	string[] strEventHandler = null;
	DotNetEvent eventSink = null;

	strVarName = new string(pszVarName);

	strEventHandler = new string[nEventHandlers];

	for (int i = 0; i < nEventHandlers; i++)
	{
        strEventHandler[i] = new string(eventHandlerNames[i]);
	}

	// The port id, type info and IUnknown pointers are passed to DotNetEvent as IntPtr values
	// without being read here.
	eventSink = new DotNetEvent(strVarName,
                                (IntPtr)idNPort,
                                (IntPtr)pAssemTypeInfopType,
                                (IntPtr)pIUnknown,
								nEventHandlers,
								strEventHandler);
    
    // The returned pointer is the only native reference to the sink; it must later be passed to
    // dotNetEventDelete, which frees this handle.
    GCHandle gch = GCHandle.Alloc(eventSink);

    return ((IntPtr)gch).ToPointer();
}

/********************************************************************/
internal static unsafe void dotNetEventDelete(void* pEventSink)
{
	object ptr = null;
	IDisposable eventSink = null;
	DotNetEvent eventSinkTemp = null;

    // There is no null check here, so a zero pointer throws InvalidOperationException from the
    // conversion.
    GCHandle gch = (GCHandle)(IntPtr)pEventSink;
    ptr = gch.Target;
    // The handle is freed before disposal, after the target has been copied to a local, so the
    // pointer must not be passed to any function again after this call.
    gch.Free();
	eventSinkTemp = (DotNetEvent)ptr;

	// Dispose is called only if the sink implements IDisposable; otherwise freeing the handle is
	// the only cleanup.
	eventSink = eventSinkTemp as IDisposable;
	if(null != eventSink)
	{
		eventSink.Dispose();		
		return;
	}
	return;
}

/********************************************************************/
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool dotNetEventConnect(void* pEventSink)
{
	// A null pointer throws ArgumentNullException; a handle whose target is null is skipped and
	// still reports true.
	if (null == pEventSink)
		throw new ArgumentNullException("pEventSink");

	object ptr =null;

    GCHandle gch = (GCHandle)(IntPtr)pEventSink;
	ptr = gch.Target;
	if(null!=ptr)
	{
		try
		{
	       DotNetEvent eventSink = (DotNetEvent)ptr;
		   eventSink.Connect();
		}
		catch(Exception)
		{
			// The bare rethrow keeps the original stack trace, so Connect failures reach the
			// native caller; false is never returned.
			throw;
		}
	}
	return true;
}

/********************************************************************/
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool dotNetEventDisconnect(sbyte* pszName, void* pEventSink)
{
	if (null == pEventSink)
		throw new ArgumentNullException("pEventSink");

	object ptr =null;
	string strEventHandlerName = null;

    GCHandle gch = (GCHandle)(IntPtr)pEventSink;
	ptr = gch.Target;
	if(null!=ptr)
	{
		try
		{
          DotNetEvent eventSink = (DotNetEvent)ptr;
		  // The name is converted inside the try, so conversion failures are also rethrown to the
		  // caller.
		  strEventHandlerName = new string(pszName);
		  eventSink.Disconnect(strEventHandlerName);
		}
		catch(Exception)
		{
			throw;
		}
	}
	
	return true;
}

/********************************************************************/
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool dotNetEventAddEventHandlers(sbyte * pszName,void* pEventSink,
                                        int nEventHandlers, sbyte** eventHandlerNames)
{
	// Same null and target checks as dotNetEventConnect; the method returns true unless an
	// exception escapes.
	if (null == pEventSink)
		throw new ArgumentNullException("pEventSink");

	object ptr = null;
	string name = null;
	string[] strEventHandler = null;
	DotNetEvent eventSink = null;

    GCHandle gch = (GCHandle)(IntPtr)pEventSink;
	ptr = gch.Target;
	if(null!=ptr)
	{
		try
		{
			eventSink = (DotNetEvent)ptr;
			name = new string(pszName);

			// Names are copied the same way as in dotNetEventNew, so the count and the pointer
			// array must agree.
			strEventHandler = new string[nEventHandlers];

			for (int i = 0; i < nEventHandlers; i++)
			{
				strEventHandler[i] = new string(eventHandlerNames[i]);
			}

			eventSink.AddEventHandlers(name, nEventHandlers, strEventHandler);
		}
		catch(Exception)
		{
   			throw;
		}
	}
	
	return true;
}


/********************************************************************
***********************  DotNetFormulaBox  **************************
********************************************************************/
internal static unsafe void* GetDotNetFormulaBox(void** pHandle, void* parentHandle, void* viewId, int a, int b, 
                                    int c, int d, [MarshalAs(UnmanagedType.U1)] bool showHScrollBar,
                                    [MarshalAs(UnmanagedType.U1)] bool textOnly,
                                    [MarshalAs(UnmanagedType.U1)] bool isModal,
                                    [MarshalAs(UnmanagedType.U1)] bool ignoreInput)
{
	DotNetFormulaBox textbox = null;

	// The four flags and four ints are forwarded unchanged to the DotNetFormulaBox constructor.
	textbox = new DotNetFormulaBox((IntPtr)viewId, (IntPtr)parentHandle, a, b, c, d, showHScrollBar, textOnly,
                                   isModal, ignoreInput);

    
    *pHandle = textbox.Handle.ToPointer();
    
    // As with the combo box, the GCHandle keeps the formula box alive and is returned as an opaque
    // pointer for the later formula calls.
    GCHandle gch = GCHandle.Alloc(textbox);
	
    return ((IntPtr)gch).ToPointer();
}



/********************************************************************/
internal static unsafe void SetDotNetFormulaText (void* aTextBox, sbyte* text)
{
  // A null pointer is silently ignored here, unlike the combo box functions, which throw.
  if (aTextBox != null)
  {
    DotNetFormulaBox formulaBox = null;

    object ptr = null;

	  try
	  {
	    // The handle conversion is inside the try, so an invalid pointer or wrong target type is
	    // swallowed and the text stays unchanged.
	    GCHandle gch = (GCHandle)(IntPtr)aTextBox;
	    ptr = gch.Target;
	    formulaBox = (DotNetFormulaBox)ptr;

      formulaBox.Text = new String(text);
    }
	  catch(Exception)
	  {
	  }
  }
}

/********************************************************************/
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool GetDotNetFormulaCanUndo(void* aTextBox)
{
  // A null pointer reports false instead of throwing.
  if (aTextBox == null)
    return false;

  DotNetFormulaBox formulaBox = null;

  object ptr = null;

  // The conversion is outside the try, so an invalid pointer throws, while a wrong target type is
  // caught and reported as false.
  GCHandle gch = (GCHandle)(IntPtr)aTextBox;
  ptr = gch.Target;

  try
  {
    formulaBox = (DotNetFormulaBox)ptr;

    return formulaBox.CanUndo;
  }
  catch (Exception)
  {
  }

  return false;
}
}
