/*
 * Connects native VEE browse structures to the managed Vee2Net reflection services. Native callers
 * pass calloc'ed tagASSEMBLYINFO, tagASSEMTYPEINFO and tagASSEMBROWSEINFO records. Most methods
 * fetch the shared Vee2Net object from the global wrapper, hand the GC handle pointers stored in
 * those records to its AssemblyReflector, and return the resulting strings as fresh ANSI buffers
 * that the caller releases with free. Reflector failures are reported as a series of caution info
 * lines followed by one reportCaution call. Assembly records are filled in stages: basic data from
 * a file, then loading and advanced queries over the pNext-linked list. Browse lists built here
 * are released by freeAssemblyBrowseInfoList.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Globalization;
using Agilent.Vee.Ide.Dialogs;
using Agilent.Vee.Vee2NetInterop;
using Agilent.Vee.VeerunInterop;
using Agilent.Vee.Vee2Net;

internal partial class Module1
{
	/// <summary>
	/// Passes the CLSID text to the ActiveX control dialog so it is moved into the selected-items
	/// list. If no dialog instance exists, the call does nothing.
	/// </summary>
	unsafe static internal void ActiveXControlView_MoveToSelectedItemsList(sbyte *clsid)
	{
		IActiveXControlView	activeXControlView = null;

		activeXControlView = ActiveXControlDialog.Instance;
		if (activeXControlView != null)
				activeXControlView.MoveToSelectedItemsList(new String(clsid));
	}



	/// <summary>
	/// Builds a singly linked native list with one tagASSEMBROWSEINFO node for each member the
	/// reflector reports for the type. The type is identified by the GC handle stored in
	/// pAssemTypeInfo. Returns null for a null argument, when the query throws (after a caution is
	/// shown), and when the reflector reports no members, because the head is then never set.
	/// </summary>
	unsafe static internal tagASSEMBROWSEINFO *getAssemblyBrowseInfo(tagASSEMTYPEINFO *pAssemTypeInfo)
	{
		tagASSEMBROWSEINFO *pAssemBiHead = null, pAssemBiLast = null, pAssemBiCur;
        ArrayList alAssemBIs = null;
        Vee2Net vee2Net = null;
        AssemblyReflector assemblyReflector = null;
		ManagedBrowseInfo mbi;

		if (pAssemTypeInfo == null)
			return null;

		vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
		assemblyReflector = vee2Net.GetAssemblyReflector();
		try
		{
            alAssemBIs = assemblyReflector.QueryAssemblyBrowseInfo((IntPtr)(pAssemTypeInfo->pGCHandle));
		}
		catch (Exception e)
		{
			// Caution info lines collect until reportCaution shows them together with the summary
			// text, so these calls must come before it.
			VeerunNativeMethods.addCautionInfo("Type: " + new String(pAssemTypeInfo->pszTypeName));
			VeerunNativeMethods.addCautionInfo("");
			VeerunNativeMethods.addCautionInfo(e.GetType().FullName);
			VeerunNativeMethods.addCautionInfo("");
			VeerunNativeMethods.addCautionInfo(e.Message);
			VeerunNativeMethods.reportCaution("Failed to get .NET assembly type information.");
		}

		if (alAssemBIs == null)
			return null;

        for (Int32 i = 0; i < alAssemBIs.Count; i++)
		{
            mbi = (ManagedBrowseInfo)(alAssemBIs[i]);
			// calloc zeroes the node, so pvNext starts null and the last appended node ends the
			// list. pvMemberInfo also stays null if the assignment below throws.
			pAssemBiCur = (tagASSEMBROWSEINFO *)calloc(1, (uint)sizeof(tagASSEMBROWSEINFO));
			pAssemBiCur->pszDecoratedName = MarshalAndCopyStringToAnsi(mbi.Name);
			try
			{
				// The member pointer is kept as an opaque value; freeAssemblyBrowseInfo later
				// hands it to FreeGCHandle. When the conversion throws, the node is still linked
				// in, with a null member pointer.
				pAssemBiCur->pvMemberInfo = (void *)(mbi.MemberInfo);
			}
			catch(Exception e)
			{
				string strMessage = e.Message;
			}
			pAssemBiCur->bi = (tagBROWSEKIND)mbi.MemberKind;
            // Appending at the tail keeps the reflector's order: members A, B, C become A->B->C,
            // with pAssemBiLast always on the newest node.
            if (pAssemBiHead == null)
				pAssemBiHead = pAssemBiLast = pAssemBiCur;
			else
			{
				pAssemBiLast->pvNext = pAssemBiCur;
				pAssemBiLast = pAssemBiCur;
			}
		}

		return pAssemBiHead;
	}

	/// <summary>
	/// A plain cast with no range check. It relies on tagBROWSEKIND and MemberKind using the same
	/// numeric values, and flag combinations pass through unchanged.
	/// </summary>
	static internal MemberKind MemberKindForASSEMBROWSEINFO_BROWSEKIND(tagBROWSEKIND browseKind)
	{
		MemberKind memberKind = (MemberKind) browseKind;
		return memberKind;

	}


	/// <summary>
	/// Returns the member's signature from QueryMemberString as a new ANSI buffer, with or without
	/// types as bWithTypes asks. If the query throws, a caution is reported and signature stays
	/// null before being marshalled. For constructors the text is prefixed with the lowercased
	/// simple type name and " = ".
	/// </summary>
	unsafe static internal sbyte *stringForAssemblyMember(tagASSEMTYPEINFO *pAssemblyTypeInfo, tagASSEMBROWSEINFO *pAssemblyBI, [MarshalAs(UnmanagedType.U1)] bool bWithTypes)
	{
		if (pAssemblyTypeInfo == null || pAssemblyBI == null)
			return null;

 		Vee2Net vee2Net = null;
		vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
		AssemblyReflector assemblyReflector = vee2Net.GetAssemblyReflector();
        string signature = null;
		try
		{
			MemberKind memberKind = MemberKindForASSEMBROWSEINFO_BROWSEKIND(pAssemblyBI->bi);
            signature = assemblyReflector.QueryMemberString((IntPtr)(pAssemblyBI->pvMemberInfo),
				memberKind, bWithTypes);
		}
		catch (Exception e)
		{
			string strMessage = e.Message;
			string strException = e.GetType().FullName;
			string strTypeAndMember = "Type: " + new String(pAssemblyTypeInfo->pszTypeName) + ", Member: " + 
				new string(pAssemblyBI->pszDecoratedName);
			VeerunNativeMethods.addCautionInfo(strTypeAndMember);
			VeerunNativeMethods.addCautionInfo("");
			VeerunNativeMethods.addCautionInfo(strException);
			VeerunNativeMethods.addCautionInfo("");
			VeerunNativeMethods.addCautionInfo(strMessage);
			VeerunNativeMethods.reportCaution("Failed to get .NET assembly type information.");
		}
		// This is a bit test, so any kind value carrying the constructor bit takes this branch,
		// even with other bits set.
		if ((pAssemblyBI->bi & tagBROWSEKIND.BROWSEKIND_CONSTRUCTOR) != 0)
		{
			String valueName = new string(pAssemblyTypeInfo->pszTypeName);
			String enumValueName = null;
			// '+' is checked before '.' so nested types keep only the innermost name. For example,
			// "Ns.Outer+Inner" yields "Inner", while "Ns.Color" falls through to the '.' search
			// and yields "Color".
			int idx = valueName.LastIndexOf('+');
			if (idx >= 0)
			{
				// The simple name is the name of the type, minus the name of the enclosing type.
				// For .NET the enclosing type is joined with a '+'.

				enumValueName = valueName.Substring(idx+1);
			}
			else
			{
				// NOTE:  WE assume that the valueName string contains the type name and the namespace,
				// joined by '.'.
				idx = valueName.LastIndexOf('.');
				if (idx >= 0)
				{
					enumValueName = valueName.Substring(idx+1);
				}
				else
				{
					// Nothing to process, simple name(?) is the entire string.

					enumValueName = valueName;
				}
			}
			// ToLower uses the current culture. Together with the next line, "Ns.Color" and
			// signature S produce "color = S".
			enumValueName = enumValueName.ToLower();
			enumValueName = enumValueName + " = " + signature;
			return MarshalAndCopyStringToAnsi(enumValueName);
		}
		else
		{
			return MarshalAndCopyStringToAnsi(signature);
		}
		
	}


	/// <summary>
	/// Builds the display text: an optional "STATIC " prefix, a kind prefix, the typed signature,
	/// and an access note on a new line. The kind tests run in a fixed order and the first matching
	/// bit wins; a value with both the ENUM and METHOD bits shows "ENUM ". Any kind matching none
	/// of the tested bits is treated as a property.
	/// </summary>
	unsafe static internal sbyte *decoratedStringForAssemblyMember(tagASSEMTYPEINFO *pAssemblyTypeInfo, tagASSEMBROWSEINFO *pAssemblyBI)
	{
		if (pAssemblyTypeInfo == null || pAssemblyBI == null)
			return null;


        String acStringToBeDisplayed = "";
        bool isProperty = false;
        bool isArray = false;

        // STATIC is tested outside the else-if chain so it can precede any kind prefix, giving for
        // example "STATIC METHOD " followed by the signature.
        if ((pAssemblyBI->bi & tagBROWSEKIND.BROWSEKIND_MASK_STATIC) != 0)
            acStringToBeDisplayed += "STATIC ";

        if ((pAssemblyBI->bi & tagBROWSEKIND.BROWSEKIND_ENUM) != 0)
            acStringToBeDisplayed += "ENUM ";
        else if ((pAssemblyBI->bi & tagBROWSEKIND.BROWSEKIND_EVENT) != 0)
            acStringToBeDisplayed += "EVENT ";
        else if ((pAssemblyBI->bi & tagBROWSEKIND.BROWSEKIND_FIELD) != 0)
        {
            // Fields are shown without a prefix.
        }
        else if ((pAssemblyBI->bi & tagBROWSEKIND.BROWSEKIND_ARRAY) != 0)
            isArray = true;
        else if ((pAssemblyBI->bi & tagBROWSEKIND.BROWSEKIND_METHOD) != 0)
            acStringToBeDisplayed += "METHOD ";
        else if ((pAssemblyBI->bi & tagBROWSEKIND.BROWSEKIND_CONSTRUCTOR) != 0)
            acStringToBeDisplayed += "CONSTRUCTOR ";
        else
        {
            acStringToBeDisplayed += "PROPERTY ";
            isProperty = true;
        }

        // The signature buffer is native memory, so it is copied into a managed string and freed
        // straight away.
        sbyte *pszSignature = stringForAssemblyMember(pAssemblyTypeInfo, pAssemblyBI, true);
        String strDisplayed = acStringToBeDisplayed + new string(pszSignature);
        free(pszSignature);
		tagBROWSEKIND bi = pAssemblyBI->bi;
        // A property gets a note only when exactly one of the READABLE and WRITABLE bits is set;
        // both or neither add nothing. Arrays always get "read-only".
        if (isProperty)
        {
            if (((bi & tagBROWSEKIND.BROWSEKIND_READABLE) != 0) && ((bi & tagBROWSEKIND.BROWSEKIND_WRITABLE) == 0))           
                strDisplayed = strDisplayed + "\nread-only";               
            else if (((bi & tagBROWSEKIND.BROWSEKIND_READABLE) == 0) && ((bi & tagBROWSEKIND.BROWSEKIND_WRITABLE) != 0))          
                strDisplayed = strDisplayed + "\nwrite-only";        
        }
        else if (isArray)
            strDisplayed = strDisplayed + "\nread-only";

        sbyte *retValue = MarshalAndCopyStringToAnsi(strDisplayed);
        return retValue;
	}

	/// <summary>
	/// For methods and constructors, puts the reflector's AddVariantSupportFunctions text in front
	/// of pszDecName. Other kinds, null records, or a failed query return the input pointer
	/// unchanged. When a prefix is added, the input buffer is freed and a new one is returned, so
	/// callers must keep only the returned pointer.
	/// </summary>
	unsafe static internal sbyte *addVariantSupportFunctionsForDotNet(sbyte *pszDecName, tagASSEMTYPEINFO *pAssemTypeInfo, tagASSEMBROWSEINFO *pAssemBI)
		//add ".NET" to some of the datatype functions in pszDecName, which is the generic name of the operator
		//assumes pszDecName has space preceding it, will return a new string
	{
		if (pAssemTypeInfo == null
				|| pAssemBI == null
				|| ((pAssemBI->bi & tagBROWSEKIND.BROWSEKIND_METHOD) == 0
				    && (pAssemBI->bi & tagBROWSEKIND.BROWSEKIND_CONSTRUCTOR) == 0))
		{
			return pszDecName;
		}

		string newName;
		Vee2Net vee2Net = null;
		vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
		AssemblyReflector assemblyReflector = vee2Net.GetAssemblyReflector();
		try
		{
			newName = assemblyReflector.AddVariantSupportFunctions((IntPtr)(pAssemBI->pvMemberInfo));
		}
		catch (Exception e)
		{
			string strMessage = e.Message;
			string strException = e.GetType().FullName;
			string strTypeAndMember = "Type: " + new String(pAssemTypeInfo->pszTypeName) + ", Member: " + 
				new string(pAssemBI->pszDecoratedName);
			VeerunNativeMethods.addCautionInfo(strTypeAndMember);
			VeerunNativeMethods.addCautionInfo("");
			VeerunNativeMethods.addCautionInfo(strException);
			VeerunNativeMethods.addCautionInfo("");
			VeerunNativeMethods.addCautionInfo(strMessage);
			VeerunNativeMethods.reportCaution("Failed to get .NET assembly type information.");
			return pszDecName;
		}
		// A null or empty result leaves pszDecName as it is. Otherwise, a reflector result "P" and
		// an input " name" become "P name".
		if (newName != null && newName.Length > 0)
		{
			String concatenatedString;
			concatenatedString = newName + new string(pszDecName); 
			free(pszDecName);
			pszDecName = null;
			pszDecName = MarshalAndCopyStringToAnsi(concatenatedString);
		}
		return pszDecName;

	}


	/// <summary>
	/// Looks up the member's XML documentation in a file next to the assembly. Interop assemblies
	/// (those with a GUID) use the interop file name; others use the assembly file name. Returns
	/// null when the .xml file is missing or the query yields nothing.
	/// </summary>
	unsafe static internal sbyte *descriptionForAssemblyMember(tagASSEMBLYINFO *pAssemblyInfo, tagASSEMTYPEINFO *pAssemblyTypeInfo, tagASSEMBROWSEINFO *pAssemblyBI)
	{
		if (pAssemblyInfo == null || pAssemblyTypeInfo == null || pAssemblyBI == null)
			return null;

		string filename;
		if (pAssemblyInfo->pszGuid != null)
		{
			filename = new string(pAssemblyInfo->pszInteropAssemblyFileName);
		}
		else
		{
			filename = new string(pAssemblyInfo->pszAssemblyFileName);
		}
		// ChangeExtension swaps only the last extension, so "Foo.dll" becomes "Foo.xml" in the
		// same folder.
		string xmlDocFilename = Path.ChangeExtension(filename, ".xml");
		if (File.Exists(xmlDocFilename) == false)
			return null;

		Vee2Net vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
		XMLDocParser xmlDocParser = vee2Net.GetXMLDocParser();

		// Can fail with exception, since we have no docs for something, otherwise returns context 

		string s = null;
		// Query failures are swallowed with no caution, and the result stays null.
		try
		{
			s = xmlDocParser.Query(xmlDocFilename, (IntPtr)(pAssemblyBI->pvMemberInfo));
		}
		catch (Exception xcp)
		{

		}
		if (s != null)
			return MarshalAndCopyStringToAnsi(s);
		return null;

	}

	/// <summary>
	/// Releases one node: its name buffer, the GC handle behind pvMemberInfo (through the
	/// reflector), and then the node memory itself. It does not follow pvNext; whole lists go
	/// through freeAssemblyBrowseInfoList.
	/// </summary>
	unsafe static internal void freeAssemblyBrowseInfo(tagASSEMBROWSEINFO *pAssemBrowseInfo)
	{
        Vee2Net vee2Net = null;
        AssemblyReflector assemblyReflector = null;

  		if (pAssemBrowseInfo == null)
			return;
		if (pAssemBrowseInfo->pszDecoratedName != null)
		{
			free(pAssemBrowseInfo->pszDecoratedName);
			pAssemBrowseInfo->pszDecoratedName = null;
		}
        // A null member pointer skips FreeGCHandle. This matches nodes whose MemberInfo conversion
        // threw while the list was being built.
        if (pAssemBrowseInfo->pvMemberInfo != null)
        {
            vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
            assemblyReflector = vee2Net.GetAssemblyReflector();
            IntPtr ip = (IntPtr)(pAssemBrowseInfo->pvMemberInfo);
            assemblyReflector.FreeGCHandle(ip);
            pAssemBrowseInfo->pvMemberInfo = null;
        }

		free(pAssemBrowseInfo);
		pAssemBrowseInfo = null;
	}

	/// <summary>
	/// Frees every node of a list built by getAssemblyBrowseInfo. It always returns null, so a
	/// caller can assign the result back to its head pointer.
	/// </summary>
	unsafe static internal void *freeAssemblyBrowseInfoList(tagASSEMBROWSEINFO *pHead)
	{
		tagASSEMBROWSEINFO *pNext;

		for (tagASSEMBROWSEINFO *ptr = pHead;
				ptr != null;
				ptr = pNext)
		{
			// pvNext must be read before the node is freed, because the node's memory is gone
			// after freeAssemblyBrowseInfo.
			pNext = (tagASSEMBROWSEINFO *)ptr->pvNext;
			freeAssemblyBrowseInfo(ptr);
		}
		return null;
	}

	/// <summary>
	/// Returns the member's type string for a raw member pointer and browse kind. If the reflector
	/// throws, a caution is shown and the null string is still passed to
	/// MarshalAndCopyStringToAnsi.
	/// </summary>
	unsafe static internal sbyte *getAssemblyMemberByMI(void *pMemberInfo, tagBROWSEKIND browseKind)
	{
		if (pMemberInfo == null)
			return null;

		sbyte *retValue;
		Vee2Net vee2Net = null;
		vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
		AssemblyReflector assemblyReflector = vee2Net.GetAssemblyReflector();
        String memberString = null;
		try
		{
			MemberKind memberKind = MemberKindForASSEMBROWSEINFO_BROWSEKIND(browseKind);
			memberString = assemblyReflector.QueryMemberTypeString((IntPtr)(pMemberInfo), memberKind);
		}
		catch (Exception e)
		{
			string strMessage = e.Message;
			string strException = e.GetType().FullName;
			VeerunNativeMethods.addCautionInfo(strException);
			VeerunNativeMethods.addCautionInfo("");
			VeerunNativeMethods.addCautionInfo(strMessage);
			VeerunNativeMethods.reportCaution("Failed to get .NET assembly type information.");
		}
		retValue = MarshalAndCopyStringToAnsi(memberString);

		return retValue;
	}

	/// <summary>
	/// Returns the declaring type name for a raw member pointer, with the same caution-and-null
	/// handling as getAssemblyMemberByMI.
	/// </summary>
	unsafe static internal sbyte *getDeclaringTypeByMI(void *pMemberInfo)
	{
		if (pMemberInfo == null)
			return null;

		sbyte *retValue;
		Vee2Net vee2Net = null;
		vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
		AssemblyReflector assemblyReflector = vee2Net.GetAssemblyReflector();
        String memberString = null;
		try
		{
			memberString = assemblyReflector.QueryDeclaringType((IntPtr)(pMemberInfo));
		}
		catch (Exception e)
		{
			string strMessage = e.Message;
			string strException = e.GetType().FullName;
			VeerunNativeMethods.addCautionInfo(strException);
			VeerunNativeMethods.addCautionInfo("");
			VeerunNativeMethods.addCautionInfo(strMessage);
			VeerunNativeMethods.reportCaution("Failed to get .NET assembly type information.");
		}
		retValue = MarshalAndCopyStringToAnsi(memberString);
		return retValue;
	}


	/// <summary>
	/// Like getAssemblyMemberByMI, but it takes the member pointer from the node and passes no kind
	/// to the reflector.
	/// </summary>
	unsafe static internal sbyte *getAssemblyMemberType(tagASSEMBROWSEINFO *pAssemBrowseInfo)
	{
		if (pAssemBrowseInfo == null)
			return null;

		sbyte *retValue;
		Vee2Net vee2Net = null;
		vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
		AssemblyReflector assemblyReflector = vee2Net.GetAssemblyReflector();
        String memberString = null;
		try
		{
			memberString = assemblyReflector.QueryMemberType((IntPtr)(pAssemBrowseInfo->pvMemberInfo));
		}
		catch (Exception e)
		{
			string strMessage = e.Message;
			string strException = e.GetType().FullName;
			VeerunNativeMethods.addCautionInfo(strException);
			VeerunNativeMethods.addCautionInfo("");
			VeerunNativeMethods.addCautionInfo(strMessage);
			VeerunNativeMethods.reportCaution("Failed to get .NET assembly type information.");
		}
		retValue = MarshalAndCopyStringToAnsi(memberString);
		return retValue;
	}




	/// <summary>
	/// These are thin forwards to the C runtime search functions, returning a pointer into _Str or
	/// whatever the runtime returns when nothing matches.
	/// </summary>
	unsafe static internal sbyte *strchr(sbyte *_Str, int _Ch)
	{
		return crt_strchr(_Str, _Ch);
	}

	unsafe static internal sbyte *strrchr(sbyte *_Str, int _Ch)
	{
		return crt_strrchr(_Str, _Ch);
    }

    /// <summary>
    /// Duplicates a NUL-terminated string into malloc'ed memory that the caller frees. "abc" needs
    /// 4 bytes. A null input returns null, and an allocation failure throws OutOfMemoryException.
    /// </summary>
    unsafe static internal sbyte *strcopy(sbyte *aString)
    {
        sbyte* retCopyOfString = null;

        if (aString != null)
        {   
            int stringLengthIncludingTerminatingNull = (int)strlen(aString)+1;
            retCopyOfString = (sbyte *)malloc((uint)stringLengthIncludingTerminatingNull);
            if (retCopyOfString == null)
                throw new OutOfMemoryException();

            strcpy_s(retCopyOfString, (UInt32)stringLengthIncludingTerminatingNull, aString);           
        }

        return retCopyOfString;
    }

    /// <summary>
    /// Reports the Vee2Net access error with fixed guidance lines, then the type and message of e
    /// and of each InnerException, outermost first. The error number comes from veerun.
    /// </summary>
    unsafe static internal void ReportGetVee2NetError(Exception e)
    {
        VeerunNativeMethods.addErrorInfo("There may be a problem with your VEE installation.");
        VeerunNativeMethods.addErrorInfo("Please check that you have installed all the required components.");
        VeerunNativeMethods.addErrorInfo("For more information, see help topic for \"Error 758\".");
        VeerunNativeMethods.addErrorInfo("");
        while (e != null)
        {
              VeerunNativeMethods.addErrorInfo(e.GetType().FullName);
              VeerunNativeMethods.addErrorInfo(e.Message);
              e = e.InnerException;
        }
        VeerunNativeMethods.addErrorInfo("");
        short errorNumber = VeerunNativeMethods.veeErrorNumberForeDotNetGetVee2Net();
        VeerunNativeMethods.reportError(errorNumber);
    }

   
    /// <summary>
    /// Creates the named type from the "vee2net" assembly inside appDomain, with type-name matching
    /// ignoring case (the true argument). Returns null on any failure and reports the error only
    /// when bReportError is set.
    /// </summary>
    static internal object TryAndGetObjectFromVee2Net(AppDomain appDomain, String type, String from, [MarshalAs(UnmanagedType.U1)] bool bReportError)
    {
        Exception exceptionLastCaught = null;
        object obj;
        String strException = null;
        exceptionLastCaught = null;
        obj = null;
        try
        {
            obj = appDomain.CreateInstanceAndUnwrap("vee2net", type, true, BindingFlags.Default, null,
                null, null, null, null);
        }
        catch (Exception e)
        {
            exceptionLastCaught = e;
            strException = "From: " + from + " " + exceptionLastCaught.Message;
            if (bReportError)
                ReportGetVee2NetError(exceptionLastCaught);
        }
        return obj;
    }


    /// <summary>
    /// Returns the shared reflector, or null after reporting the error when GetAssemblyReflector
    /// throws.
    /// </summary>
    static internal AssemblyReflector TryAndGetAssemblyReflector(Vee2Net vee2Net)
    {
        AssemblyReflector assemblyReflector = null;
        Exception exceptionLastCaught = null;
        assemblyReflector = null;
        try
        {
            assemblyReflector = vee2Net.GetAssemblyReflector();
        }
        catch (Exception e)
        {
            exceptionLastCaught = e;
            ReportGetVee2NetError(exceptionLastCaught);
        }
        return assemblyReflector;
    }


	/// <summary>
	/// A linear walk of the pNext chain. String.Compare here is case-sensitive and culture-aware,
	/// and it returns true at the first match.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe static internal bool IsAssemblyNamePresent(tagASSEMBLYINFO *pFirst, string toFind)
	{
		for (tagASSEMBLYINFO *ptr = pFirst; ptr != null; ptr = ptr->pNext)
		{
			if (String.Compare(toFind, new string(ptr->pszName)) == 0)
				return true;
		}

		return false;
	}


	/// <summary>
	/// Decides whether a file is a .NET image from its first 4096 bytes. It checks the DOS 'MZ'
	/// magic, the 'PE\0\0' signature, and whether the CLR runtime header data directory entry is
	/// non-zero. Open failures propagate to the caller.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	static unsafe internal bool isManaged(string sFilename)
	{
		byte[] fileContents = null;
		System.Int32 headerOffset;
		System.Int32 iBit;
		Int32 quitPoint;
		System.IO.Stream stream;
		FileInfo fileInfo = null;
		stream = null;

		fileContents = new byte[4096];

		fileInfo = new FileInfo(sFilename);
		stream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
		Int32 bytesRead = stream.Read(fileContents, 0, 4096);
		stream.Close();

		//  first two bytes should be 'MZ'

		Int32 e_magik;
		// The two bytes are combined little-endian, so the bytes 'M','Z' give 0x5A4D.
		e_magik = fileContents[1] << 8 | fileContents[0];
		if (e_magik != 0x5A4D)
			return false;

		// get actual offset of PE header

		Int32 peOffset;
		// The PE header offset is the 32-bit little-endian value at offset 60 (e_lfanew) of the
		// DOS header.
		peOffset = fileContents[63] << 24 | fileContents[62] << 16 | fileContents[61] << 8 | fileContents[60];

		// check for signature 'P', 'E', 00, 00;

		Int32 signature;
		signature = fileContents[peOffset+3] << 24 | fileContents[peOffset+2] << 16 | 
			fileContents[peOffset+1] << 8 | fileContents[peOffset];

		if (signature != 0x00004550) // Little endian
			return false;

		// We are now past the COFF (Common Object File Format)
		// header.

		// Next comes the BOOTSTRAP header.  Within this is at far in as 96 bytes
		// (from the start of this head; 112 in a PE32+ one) is the Data Directory descriptors.

		// ALERT: The following assumes the file is indeed a .NET assembly.
		// As our last saving grace here.  IE., if the Data Directory slot
		// for the CLR Runtime (at offset 96 in the bootstrap header)
		// if filled (non-zero) we are assuming this is indeed a .NET
		// assembly.

		headerOffset = peOffset + 24; 
		// The optional header starts after the 4-byte signature and the 20-byte COFF header. Its
		// magic 0x20B marks PE32+, whose data directories lie 16 bytes further in (112 instead of
		// 96).
		if ((fileContents[headerOffset + 1] << 8 | fileContents[headerOffset]) == 0x20B) // PE32+
			headerOffset += 16;

		Int32 rva;
		// Directory entry 14 (the CLR runtime header) starts at 96 + 14*8 = 208 and is 8 bytes of
		// RVA and size. With peOffset 0x80 in a PE32 file, bytes 0x98+208 through 0x98+215 are
		// ORed together.
		quitPoint = headerOffset + 216;
		for (rva = 0, iBit = headerOffset + 208; iBit < quitPoint; ++iBit)
			rva |= fileContents[iBit];
            
		// Any non-zero byte in that entry counts as a managed assembly.
		if (rva == 0)
			return false;

		return true;
	}


	/// <summary>
	/// Fills a new tagASSEMBLYINFO from file metadata only. The extension must be .dll or .exe
	/// (compared in lowercase) and isManaged must pass. It returns null otherwise, or on
	/// BadImageFormatException; other exceptions propagate. The GUID field stays null from calloc,
	/// so later code treats the result as a plain assembly file.
	/// </summary>
	static unsafe internal tagASSEMBLYINFO *getBasicAssemblyInfoFromFile(string fileName)
	{
		tagASSEMBLYINFO *pAssemblyInfo = null;
		AssemblyName anm = null;
        string fileNameLower = null;

		try
		{
        	fileNameLower = fileName.ToLower();
        	if (fileNameLower.EndsWith(".dll") || fileNameLower.EndsWith(".exe"))
        	{
                Boolean isManagedCode = isManaged(fileName);
        		if (isManagedCode == true)
        			anm = AssemblyName.GetAssemblyName(fileName);
        		else	// not a dot net assembly ?maybe interop?
        			return null;
        	}
        	else // not a dot net assembly ?maybe interop?
        		return null;
		}
		catch (BadImageFormatException e)
		{
			string strErrorText;
			strErrorText = String.Format("{0} is not an assembly: {1}", fileName, e.Message);
			return null;
        }


		pAssemblyInfo = (tagASSEMBLYINFO *)calloc(1, (uint)sizeof(tagASSEMBLYINFO));
		if (pAssemblyInfo == null)
			throw new OutOfMemoryException();
		pAssemblyInfo->pszName = MarshalAndCopyStringToAnsi(anm.Name);
		pAssemblyInfo->pszDisplayName = MarshalAndCopyStringToAnsi(anm.FullName);
		pAssemblyInfo->pszAssemblyFileName = MarshalAndCopyStringToAnsi(fileName);
		return pAssemblyInfo;
	}


	/// <summary>
	/// Given a the path/name of an assembly returns an allocate and fill an tagASSEMBLYINFO struct.
	/// </summary>
	unsafe static internal tagASSEMBLYINFO *getnLoadBasicAssemblyInfoFromFile(sbyte* pszFilename)
	{
		tagASSEMBLYINFO* pAssemblyInfo = null;
		ManagedAssemblyInfo mai = null;
		Exception exceptionLastCaught = null;
		AppDomain appDomain;
		AssemblyReflector assemblyReflector;
		AssemblyName anm = null;
		string strFilename = null;
		string strFilenameLower = null;

		appDomain = null;
		assemblyReflector = null;
		mai = null;

		try
		{
			strFilename = new string(pszFilename);
			strFilenameLower = strFilename.ToLower();
			if (strFilenameLower.EndsWith(".dll") || strFilenameLower.EndsWith(".exe"))
			{
				anm = AssemblyName.GetAssemblyName(strFilename);
			}
			else // not a dot net assembly ?maybe interop?
				return null;
		}
		catch (Exception e)
		{
			exceptionLastCaught = e;
			return null;
		}



		appDomain = AppDomain.CreateDomain("Query Assembly Basic", null, Vee2NetWrapper.g_vee2NetWrapper.GetAppBaseDir(), null, false);
		Vee2NetWrapper.IntializeVeeResolver(appDomain);

		// If creation fails, the error is reported and the reflector is null. The call below then
		// throws, which the catch turns into an unload and a null return.
		assemblyReflector = (AssemblyReflector)TryAndGetObjectFromVee2Net(appDomain, "AssemblyReflector", "getnLoadBasic", true);

		mai = null;
		try
		{
			mai = assemblyReflector.QueryBasicAssemblyInfoFromFile(strFilename);

		}
		catch (Exception e)
		{
			exceptionLastCaught = e;
			AppDomain.Unload(appDomain);
			return null;
		}

	    pAssemblyInfo = (tagASSEMBLYINFO *)calloc(1, (uint)sizeof(tagASSEMBLYINFO));
		if (pAssemblyInfo == null)
			throw new OutOfMemoryException();
		pAssemblyInfo->pszName = MarshalAndCopyStringToAnsi(mai.Name);
		pAssemblyInfo->pszDisplayName = MarshalAndCopyStringToAnsi(mai.DisplayName);
		pAssemblyInfo->pszGuid = MarshalAndCopyStringToAnsi(mai.Guid);
		// The GUID decides which file field is set. Interop assemblies keep the caller's original
		// path in pszInteropAssemblyFileName; others take the reflector's FileName.
		// descriptionForAssemblyMember, loadAssemblyInfos and getAdvancedAssemblyInfos choose
		// between the fields by the same test.
		if (pAssemblyInfo->pszGuid != null)
		{
			pAssemblyInfo->pszInteropAssemblyFileName = strcopy(pszFilename);
		}
		else
		{
			pAssemblyInfo->pszAssemblyFileName = MarshalAndCopyStringToAnsi(mai.FileName);

		}
		mai = null;
		assemblyReflector = null;
		// Every needed value has been copied into native memory before the domain is unloaded, so
		// nothing returned depends on it.
		AppDomain.Unload(appDomain);

		return pAssemblyInfo;
	}



	/// <summary>
	/// Walks the whole list, querying advanced info for each assembly under a resolve handler keyed
	/// by its display name. Successes are converted into the record and given a symbol table.
	/// Failures show a caution listing any unresolved dependent assemblies. A namespace tree is
	/// built for each record still lacking one, whether or not its query succeeded. Always returns
	/// true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe static internal bool getAdvancedAssemblyInfos(tagASSEMBLYINFO *pAssembly)
	{
		tagASSEMBLYINFO *pAssemblyInfo = pAssembly;
		AssemblyReflector assemblyReflector = null;
		ManagedAssemblyInfo mai = null;
		Exception exceptionLastCaught = null;
        ArrayList alUnresolvedAssemblies = null;
		String  errMsgTagStart = null;
        Vee2Net vee2Net = null;
        int arrayCount;

        vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
        assemblyReflector = Module1.TryAndGetAssemblyReflector(vee2Net);
		mai = null;
		while (pAssemblyInfo != null)
		{
			bool bQuerySucceeded = true;

            if (pAssemblyInfo->pszGuid != null)
			{
				// Interop assemblies get their help directory set up before the query.
				VeerunNativeMethods.getInteropAssemblyHelpDir((IntPtr)pAssemblyInfo);
			}

			assemblyReflector.InstallResolveEventHandler(new string(pAssemblyInfo->pszDisplayName));
			try
			{
                if (pAssemblyInfo->pszGuid != null)
				{
					mai = assemblyReflector.QueryAdvancedAssemblyInfo(
						new string(pAssemblyInfo->pszDisplayName), new string(pAssemblyInfo->pszInteropAssemblyFileName));

				}
				else
				{
					mai = assemblyReflector.QueryAdvancedAssemblyInfo(
						new string(pAssemblyInfo->pszDisplayName), new string(pAssemblyInfo->pszAssemblyFileName));
				}

			}
			catch (Exception e)
			{
				exceptionLastCaught = e;
				bQuerySucceeded = false;
				VeerunNativeMethods.addCautionInfo(new string(pAssemblyInfo->pszDisplayName));
				VeerunNativeMethods.addCautionInfo("");
				VeerunNativeMethods.addCautionInfo(exceptionLastCaught.GetType().FullName);
				VeerunNativeMethods.addCautionInfo(exceptionLastCaught.Message);

                // UnresolvedAssemblies is read after the failure so the caution can name the
                // dependencies the resolve handler could not find.
                alUnresolvedAssemblies = assemblyReflector.UnresolvedAssemblies;
				if (alUnresolvedAssemblies != null)
				{
					arrayCount = alUnresolvedAssemblies.Count;
					if (arrayCount > 0)
					{
						VeerunNativeMethods.addCautionInfo("");
						VeerunNativeMethods.addCautionInfo("Could not find the following dependent assemblies:");
						VeerunNativeMethods.addCautionInfo("");
						for (Int32 i = 0; i < arrayCount; i++)
						{
							errMsgTagStart = (string)alUnresolvedAssemblies[i];
							VeerunNativeMethods.addCautionInfo(errMsgTagStart);
						}
						VeerunNativeMethods.addCautionInfo("Install the dependent assemblies into GAC or browse to them first.");
					}
				}

                VeerunNativeMethods.disableCautionCancel();
				VeerunNativeMethods.reportCaution("Failed to obtain detailed assembly information for:");
			}

			if (bQuerySucceeded)
			{
				ManagedToUnmanagedAssemblyInfo(mai, pAssemblyInfo);
				createSymbolTableForAssembly(pAssemblyInfo, mai.TopLevelNamespaces);
			}
			// build the tree of namespaces.
			if (pAssemblyInfo->pvTree == null)
				updateNamespaceTree(pAssemblyInfo);
			// The handler installed for this assembly is removed at the end of each pass, so the
			// next assembly installs its own.
			pAssemblyInfo = pAssemblyInfo->pNext;

            assemblyReflector.UninstallResolveEventHandler();
		}

		return true;
	}

	/// <summary>
	/// Loads Assemblies specified in the pAssembly list into the AssemblyCache.
	/// For assemblies that are DotNet Components the AssemblyName of the
	/// assembly will be requested. For assemblies that are ActiveX controls
	/// the proper assembly (typelib) are loaded.
	/// </summary>
	unsafe static internal void loadAssemblyInfos(tagASSEMBLYINFO *pAssembly)
	{

		tagASSEMBLYINFO *pAssemblyInfo = pAssembly;
		AssemblyReflector assemblyReflector = null;
        Vee2Net vee2Net = null;
        // Cache the reflector once-only here, rather than multiple times inside of my loop. This
        // will save time taken by repeated objects, which are expensive.
        vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
        assemblyReflector = Module1.TryAndGetAssemblyReflector(vee2Net);
		Exception exceptionLastCaught = null;

		while (pAssemblyInfo != null)
		{
            try
			{
                if (pAssemblyInfo->pszGuid != null)
				{
					assemblyReflector.LoadAssembly(new string(pAssemblyInfo->pszDisplayName),
						new string(pAssemblyInfo->pszInteropAssemblyFileName));

				}
				else
				{
					assemblyReflector.LoadAssembly(new string(pAssemblyInfo->pszDisplayName),
						new string(pAssemblyInfo->pszAssemblyFileName));
				}

			}
			catch (Exception e)
			{
				exceptionLastCaught = e;
                
			}

			pAssemblyInfo = pAssemblyInfo->pNext;
		}
	}

	/// <summary>
	/// Delegates straight to Vee2Net; any exception from GetVee2NetObject or the lookup reaches the
	/// caller.
	/// </summary>
	static internal string vee2NetGetAssemblyQualifiedName(string typeName)
	{
		Vee2Net vee2Net = null;
        vee2Net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

        string s = vee2Net.GetAssemblyQualifiedName(typeName);
        return s;
	}

}
