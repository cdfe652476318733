using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Policy;
using Agilent.Vee.VeerunInterop;
using Agilent.Vee.Vee2NetInterop;
using Microsoft.Win32;

internal partial class Module1
{
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool getAdvancedAssemblyInfo(
		tagASSEMBLYINFO* pAssemblyInfo,
		[MarshalAs(UnmanagedType.U1)] bool bReportCaution
		)
	{
		AssemblyReflector	reflector = null;
		int					idx;
		ArrayList			unresolvedAssemblies;
		ManagedAssemblyInfo mai = null;
		Exception			e;
		int					count;
		string				fileName;
		string				str;
		Vee2Net				vee2net = null;


		reflector = null;
		mai = null;
		e = null;
		unresolvedAssemblies = null;
		str = null;

		if (pAssemblyInfo->pszGuid != null)
		{
			IntPtr ptr;

			ptr = (IntPtr)pAssemblyInfo;

			VeerunNativeMethods.getInteropAssemblyHelpDir(ptr);
		}

		vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		reflector = TryAndGetAssemblyReflector(vee2net);

		mai = null;

		//	add event handler so we can resolve all of the dependencies.

		reflector.InstallResolveEventHandler(
			new string(pAssemblyInfo->pszDisplayName)
			);

		try
		{
			if (pAssemblyInfo->pszGuid != null)
			{
				fileName = new string(pAssemblyInfo->pszInteropAssemblyFileName);
			}
			else
			{
				fileName = new string(pAssemblyInfo->pszAssemblyFileName);
			}
			
			mai = reflector.QueryAdvancedAssemblyInfo(
								new string(pAssemblyInfo->pszDisplayName),
								fileName
								);
		}
		catch (Exception ex)
		{
			e = ex;

			VeerunNativeMethods.addCautionInfo(
				new string(pAssemblyInfo->pszDisplayName)
				);
			VeerunNativeMethods.addCautionInfo("");

			VeerunNativeMethods.addCautionInfo(e.GetType().FullName);
			VeerunNativeMethods.addCautionInfo(e.Message);

			unresolvedAssemblies = reflector.UnresolvedAssemblies;

			reflector.UninstallResolveEventHandler();

			if (unresolvedAssemblies != null)
			{
				count = unresolvedAssemblies.Count;

				if (count > 0)
				{
					VeerunNativeMethods.addCautionInfo("");
					VeerunNativeMethods.addCautionInfo("Could not find the following dependent assemblies:");
					VeerunNativeMethods.addCautionInfo("");

					for (idx = 0; idx < count; idx++)
					{
						str = (string)unresolvedAssemblies[idx];

						VeerunNativeMethods.addCautionInfo(str);
					}

					VeerunNativeMethods.addCautionInfo("");

					VeerunNativeMethods.addCautionInfo("Install the dependent assemblies into GAC or browse to them first.");
				}
			}

			if (bReportCaution == true)
			{
				VeerunNativeMethods.disableCautionCancel();

				VeerunNativeMethods.reportCaution(
					"Failed to obtain detailed assembly information for:"
					);
			}

			return false;
		}

		reflector.UninstallResolveEventHandler();

		ManagedToUnmanagedAssemblyInfo(mai, pAssemblyInfo);

		updateNamespaceTree(pAssemblyInfo);

		createSymbolTableForAssembly(
			pAssemblyInfo,
			mai.TopLevelNamespaces
			);

		return true;
	}

	internal unsafe static void createSymbolTableForAssembly(
		tagASSEMBLYINFO* pAssemblyInfo,
		ArrayList namespaces
		)
	{
		int				idx;
		void*			pSymbolTable;
		string			namespaceSymbol = null;
		
		if (pAssemblyInfo == null)
		{
			return;
		}

		pSymbolTable = (void*)VeerunNativeMethods.createAssemblySymbolTable();

		for (idx = 0; idx < namespaces.Count; idx++)
		{
			namespaceSymbol = (string)namespaces[idx];

			IntPtr symbolTable;

			symbolTable = (IntPtr)pSymbolTable;

			VeerunNativeMethods.addNamespaceSymbolToAssemblySymbolTable(
				symbolTable,
				namespaceSymbol
				);
		}

		pAssemblyInfo->pSymbolTable = pSymbolTable;
	}

	internal unsafe static void updateSymbolTablesForNamespacelessTypes(
		tagASSEMBLYINFO* pAssemblyHead,
		[MarshalAs(UnmanagedType.U1)] bool bSelect
		)
	{
		tagASSEMTYPEINFO*	t;
		tagASSEMBLYINFO*	phead;

		t = null;

		if (pAssemblyHead == null)
		{
			return;
		}

		phead = pAssemblyHead;

		while (phead != null)
		{
			int idx;

			for (idx = 0; idx < 3; idx++)
			{
				if (idx == 0)
				{
					t = phead->pClassTypeHead;
				}
				else if (idx == 1)
				{
					t = phead->pInterfaceTypeHead;
				}
				else
				{
					t = phead->pStructTypeHead;
				}

				while (t != null)
				{
					//	Did it have a namespace?
					if (strrchr(
						t->pszTypeName,
						'.'
						) == null)
					{
						//	No, add it to or remove it from the assembly symbol table.
						if (bSelect)
						{
							IntPtr symbolTable;
							IntPtr typeHandle;

							symbolTable = (IntPtr)phead->pSymbolTable;
							typeHandle = (IntPtr)t->pGCHandle;

							VeerunNativeMethods.addTypeSymbolToAssemblySymbolTable(
								symbolTable,
								new string(t->pszTypeName),
								typeHandle
								);
						}
						else
						{
							IntPtr symbolTable;

							symbolTable = (IntPtr)phead->pSymbolTable;

							VeerunNativeMethods.removeTypeSymbolFromAssemblySymbolTable(
								symbolTable,
								new string(t->pszTypeName)
								);
						}
					}

					t = t->pNextType;
				}
			}

			phead = phead->pNext;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool isAnyAssemblyNamespacePresent(tagASSEMBLYINFO* pAssemblyInfo)
	{
		while (pAssemblyInfo != null)
		{
			if (pAssemblyInfo->numberOfNamespaces != 0)
			{
				return true;
			}

			pAssemblyInfo = pAssemblyInfo->pNext;
		}

		return false;
	}

	internal unsafe static sbyte* getAssemblyHelpFile(tagASSEMBLYINFO* pAssemblyInfo)
	{
		string	strFullOrigFileName;
		string	strHelpFile;
		bool	bFound;
		sbyte*	pRetHelpFile;
		string	strOrigFile;

		pRetHelpFile = null;
		strHelpFile = null;

		strFullOrigFileName = new string(pAssemblyInfo->pszAssemblyFileName);
		strOrigFile = Path.GetFileNameWithoutExtension(strFullOrigFileName);

		bFound = false;

		if (pAssemblyInfo->pszGuid != null)
		{
			if (File.Exists(new string(pAssemblyInfo->pszAssemblyHelpDir)))
			{
				pRetHelpFile = strcopy(pAssemblyInfo->pszAssemblyHelpDir);
			}
		}
		else
		{
			strHelpFile = Path.ChangeExtension(
				strFullOrigFileName,
				".chm"
				);

			if (File.Exists(strHelpFile))
			{
				bFound = true;
			}
			else
			{
				strHelpFile = Path.ChangeExtension(
					strFullOrigFileName,
					".hlp"
					);

				if (File.Exists(strHelpFile))
				{
					bFound = true;
				}
			}

			if (bFound == true)
			{
				pRetHelpFile = MarshalAndCopyStringToAnsi(strHelpFile);
			}
		}

		return pRetHelpFile;
	}

	internal unsafe static tagASSEMBLYINFO* isAssemblyPresent(tagASSEMBLYINFO* pSrc, tagASSEMBLYINFO* pFind)
	{
		//	returns the pointer to the assembly info.

		while (pSrc != null)
		{
			if ((pSrc->pszDisplayName != null) && 
				(pFind->pszDisplayName != null))
			{
				if (stricmp(
						pSrc->pszDisplayName,
						pFind->pszDisplayName
						) == 0)
				{
					return pSrc;
				}
			}

			pSrc = pSrc->pNext;
		}

		return null;
	}

	internal unsafe static tagASSEMBLYINFO* copyAssemblyInfo(tagASSEMBLYINFO* pAssemblyInfo)
	{
		tagASSEMBLYINFO* pNewAssemblyInfo;

		if (pAssemblyInfo == null)
		{
			return null;
		}

		pNewAssemblyInfo = (tagASSEMBLYINFO*)calloc(1, (uint)sizeof(tagASSEMBLYINFO));

		if (pNewAssemblyInfo == null)
		{
			throw new OutOfMemoryException();
		}

		pNewAssemblyInfo->pszGuid = strcopy(pAssemblyInfo->pszGuid);
		pNewAssemblyInfo->pszName = strcopy(pAssemblyInfo->pszName);
		pNewAssemblyInfo->pszDisplayName = strcopy(pAssemblyInfo->pszDisplayName);
		pNewAssemblyInfo->pszDescription = strcopy(pAssemblyInfo->pszDescription);
		pNewAssemblyInfo->pszAssemblyFileName = strcopy(pAssemblyInfo->pszAssemblyFileName);
		pNewAssemblyInfo->pszInteropAssemblyFileName = strcopy(pAssemblyInfo->pszInteropAssemblyFileName);
		pNewAssemblyInfo->pszAssemblyHelpDir = strcopy(pAssemblyInfo->pszAssemblyHelpDir);
		pNewAssemblyInfo->isPrimaryInterop = pAssemblyInfo->isPrimaryInterop;
		pNewAssemblyInfo->versionMajor = pAssemblyInfo->versionMajor;
		pNewAssemblyInfo->versionMinor = pAssemblyInfo->versionMinor;
		pNewAssemblyInfo->lcid = pAssemblyInfo->lcid;

		return pNewAssemblyInfo;
	}

	internal unsafe static tagASSEMBLYINFO* copyTypeLibInfoToAssemblyInfo(tagTYPELIBINFO* pTLibInfo)
	{
		tagASSEMBLYINFO* pAssemblyInfo;

		if (pTLibInfo == null)
		{
			return null;
		}

		pAssemblyInfo = (tagASSEMBLYINFO*)calloc(1, (uint)sizeof(tagASSEMBLYINFO));

		if (pAssemblyInfo == null)
		{
			throw new OutOfMemoryException();
		}

		pAssemblyInfo->pszGuid = strcopy(pTLibInfo->pszTLibGUID);
		pAssemblyInfo->pszName = strcopy(pTLibInfo->pszTLibName);
		pAssemblyInfo->pszDescription = strcopy(pTLibInfo->pszTLibDescription);
		pAssemblyInfo->pszAssemblyFileName = strcopy(pTLibInfo->pszTLibFileName);
		pAssemblyInfo->versionMajor = pTLibInfo->TLibversionMajor;
		pAssemblyInfo->versionMinor = pTLibInfo->TLibversionMinor;
		pAssemblyInfo->lcid = pTLibInfo->TLibLCID;

		return pAssemblyInfo;
	}

	internal unsafe static tagASSEMBLYINFO* getIndirectlyReferencedAssemblyInfos(
		tagASSEMBLYINFO* pDirectAssembly,
		[MarshalAs(UnmanagedType.U1)] bool isIVICOM
		)
	{
		tagASSEMBLYINFO*				newAssemblyInfo;
		tagASSEMBLYINFO*				head;
		tagASSEMBLYINFO*				tail;
		AssemblyReflector				reflector;
		ManagedAssemblyInfo[]			mai;
		int								idx;
		ManagedAssemblyInfo				m;
		RegistryKey						rKey;
		RegistryKey						rSubKey;
		int								count;
		Exception						en;
		Vee2Net							vee2net = null;

		reflector = null;
		mai = null;
		m = null;
		rKey = null;
		rSubKey = null;

		en = null;


		head = null;

		tail = null;

		vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		reflector = TryAndGetAssemblyReflector(vee2net);

		try
		{
			mai = reflector.QueryBasicReferencedAssemblyInfos(
				new string(pDirectAssembly->pszDisplayName),
				isIVICOM
				);

			if (mai == null)
			{
				return head;
			}

			count = mai.Length;

			for (idx = 0; idx < count; idx++)
			{
				newAssemblyInfo = (tagASSEMBLYINFO*)calloc(
					1,
					(uint)sizeof(tagASSEMBLYINFO)
					);

				if (newAssemblyInfo == null)
				{
					throw new OutOfMemoryException();
				}

				m = mai[idx];

				if (m.Guid == null)
				{
					newAssemblyInfo->pszAssemblyFileName = MarshalAndCopyStringToAnsi(m.FileName);
				}
				else
				{
					newAssemblyInfo->pszGuid = MarshalAndCopyStringToAnsi(m.Guid);
					newAssemblyInfo->pszInteropAssemblyFileName = MarshalAndCopyStringToAnsi(m.FileName);
				}

				newAssemblyInfo->isPrimaryInterop = m.IsPrimaryInterop;
				newAssemblyInfo->pszDisplayName = MarshalAndCopyStringToAnsi(m.DisplayName);
				newAssemblyInfo->pszName = MarshalAndCopyStringToAnsi(m.Name);
				newAssemblyInfo->pszDescription = MarshalAndCopyStringToAnsi(m.Description);

				if (newAssemblyInfo->pszGuid != null)
				{
					//	COM interop assembly, try to find additional info.

					tagASSEMBLYINFO*		pCopyAssemblyInfo;

					pCopyAssemblyInfo = (tagASSEMBLYINFO*)calloc(
						1,
						(uint)sizeof(tagASSEMBLYINFO)
						);

					if (pCopyAssemblyInfo == null)
					{
						throw new OutOfMemoryException();
					}

					rKey = Registry.ClassesRoot.OpenSubKey("TypeLib");

					if (rKey != null)
					{
						rSubKey = rKey.OpenSubKey(new string(newAssemblyInfo->pszGuid));

						if (rSubKey != null)
						{
							if (getBasicInteropAssemblyInfoFromRegKey(rSubKey, pCopyAssemblyInfo, 0) == true)
							{
								pCopyAssemblyInfo->pszGuid = strcopy(newAssemblyInfo->pszGuid);

								if (pCopyAssemblyInfo->pszDisplayName == null)
								{
									pCopyAssemblyInfo->pszDisplayName = strcopy(newAssemblyInfo->pszDisplayName);
								}

								if (pCopyAssemblyInfo->pszAssemblyHelpDir == null)
								{
									pCopyAssemblyInfo->pszAssemblyHelpDir = strcopy(newAssemblyInfo->pszAssemblyHelpDir);
								}

								if (pCopyAssemblyInfo->pszInteropAssemblyFileName == null)
								{
									pCopyAssemblyInfo->pszInteropAssemblyFileName = strcopy(newAssemblyInfo->pszInteropAssemblyFileName);
								}

								if (pCopyAssemblyInfo->pszName == null)
								{
									pCopyAssemblyInfo->pszName = strcopy(newAssemblyInfo->pszName);
								}
							}

							rSubKey.Close();
						}

						rKey.Close();
					}

					if (pCopyAssemblyInfo->pszGuid != null)
					{
						freeAssemblyInfo(newAssemblyInfo);

						newAssemblyInfo = pCopyAssemblyInfo;
					}
					else
					{
						freeAssemblyInfo(pCopyAssemblyInfo);
					}
				}

				if (newAssemblyInfo != null)
				{
					if (tail != null)
					{
						tail->pNext = newAssemblyInfo;
					}

					if (head == null)
					{
						head = newAssemblyInfo;
					}

					tail = newAssemblyInfo;
				}
			}
		}
		catch (Exception e)
		{
			en = e;
		}

		return head;
	}

	internal unsafe static void mergeIndirectlyReferencedAssemblyInfo(
		tagASSEMBLYINFO* pDirectAssembly
		)
	{
		tagASSEMBLYINFO*				newAssemblyInfo;
		tagASSEMBLYINFO*				head;
		tagASSEMBLYINFO*				tail;
		AssemblyReflector				reflector;
		ManagedAssemblyInfo[]			mai;
		int								idx;
		ManagedAssemblyInfo				m;
		int								count;
		Exception						e;
		Vee2Net							vee2net = null;

		e = null;
		reflector = null;
		mai = null;
		m = null;

		head = null;

		tail = null;

		vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		reflector = TryAndGetAssemblyReflector(vee2net);

		try
		{
			mai = reflector.QueryBasicReferencedAssemblyInfos(
				new string(pDirectAssembly->pszDisplayName),
				false
				);

			if (mai == null)
			{
				return;
			}

			count = mai.Length;

			for (idx = 0; idx < count; idx++)
			{
				newAssemblyInfo = (tagASSEMBLYINFO*)calloc(
					1,
					(uint)sizeof(tagASSEMBLYINFO)
					);

				if (newAssemblyInfo == null)
				{
					throw new OutOfMemoryException();
				}

				m = mai[idx];

				if (m.Guid == null)
				{
					newAssemblyInfo->pszAssemblyFileName = MarshalAndCopyStringToAnsi(m.FileName);
				}
				else
				{
					newAssemblyInfo->pszGuid = MarshalAndCopyStringToAnsi(m.Guid);
					newAssemblyInfo->pszInteropAssemblyFileName = MarshalAndCopyStringToAnsi(m.FileName);
				}

				newAssemblyInfo->isPrimaryInterop = m.IsPrimaryInterop;
				newAssemblyInfo->pszDisplayName = MarshalAndCopyStringToAnsi(m.DisplayName);
				newAssemblyInfo->pszName = MarshalAndCopyStringToAnsi(m.Name);
				newAssemblyInfo->pszDescription = MarshalAndCopyStringToAnsi(m.Description);

				getAdvancedAssemblyInfo(newAssemblyInfo, true);

				if (tail != null)
				{
					tail->pNext = newAssemblyInfo;
				}

				if (head == null)
				{
					head = newAssemblyInfo;
				}

				tail = newAssemblyInfo;
			}
		}
		catch (Exception ex)
		{
			e = ex;
			return;
		}

		if (head != null)
		{
			mergeAssemblyInfo(pDirectAssembly, head, false);
		}
	}

	internal unsafe static void mergeAssemblyInfo(
		tagASSEMBLYINFO* pDest,
		tagASSEMBLYINFO* pSrce,
		[MarshalAs(UnmanagedType.U1)] bool compareVersion
		)
	{
		tagASSEMBLYINFO*	p;
		bool				bSreFound;
		tagASSEMBLYINFO*	pprev = null;
		tagASSEMBLYINFO*	tmpSrce;

		//	Merge pSrce into pDest, using the name as the key (and the display name
		//	as well when compareVersion is set).
		//	Entries not found are appended to the end of pDest, duplicates are freed.

		while (pSrce != null)
		{
			p = pDest;
			bSreFound = false;

			while (p != null)
			{
				//	we have to parse the display name passed from the manage side to get the name.

				if ((p->pszName == null) && (p->pszDisplayName != null))
				{
					sbyte* ptemp;

					ptemp = strchr(p->pszDisplayName, ',');

					if (ptemp != null)
					{
						int n;

						n = (int)(ptemp - p->pszDisplayName);

						p->pszName = (sbyte*)calloc((uint)(n + 1), 1);

						if (p->pszName == null)
						{
							throw new OutOfMemoryException();
						}

						if (strncpy_s(
							p->pszName,
							(uint)(n + 1),
							p->pszDisplayName,
							(uint)n
							) != 0)
						{
							throw new ArgumentException("strncpy of assembly display name failed");
						}
					}
				}

				if ((pSrce->pszName == null) && (pSrce->pszDisplayName != null))
				{
					sbyte* ptemp;

					ptemp = strchr(pSrce->pszDisplayName, ',');

					if (ptemp != null)
					{
						int n;

						n = (int)(ptemp - pSrce->pszDisplayName);

						pSrce->pszName = (sbyte*)calloc((uint)(n + 1), 1);

						if (pSrce->pszName == null)
						{
							throw new OutOfMemoryException();
						}

						if (strncpy_s(
							pSrce->pszName,
							(uint)(n + 1),
							pSrce->pszDisplayName,
							(uint)n
							) != 0)
						{
							throw new ArgumentException("strncpy of assembly display name failed");
						}
					}
				}

				//	verify that the display names and versions are same.
				if (((p->pszName != null) && (pSrce->pszName != null)) &&
					(_stricmp(
						p->pszName,
						pSrce->pszName
						) == 0))
				{
					if (compareVersion == true)
					{
						if (_stricmp(
							p->pszDisplayName,
							pSrce->pszDisplayName
							) == 0)
						{
							bSreFound = true;
							break;
						}
					}
					else
					{
						bSreFound = true;
						break;
					}
				}

				pprev = p;
				p = p->pNext;
			}

			tmpSrce = pSrce->pNext;

			//	add the assembly info to list.
			if (bSreFound == false)
			{
				pSrce->pNext = null;
				pprev->pNext = pSrce;
			}
			else
			{
				freeAssemblyInfo(pSrce);
			}

			pSrce = tmpSrce;
		}
	}

	internal unsafe static void addTlbInfoToAssemblyInfo(tagASSEMBLYINFO* dest, tagASSEMBLYINFO* src)
	{
		if ((dest == null) || (src == null))
		{
			return;
		}

		dest->lcid = src->lcid;
		dest->pszDescription = strcopy(src->pszDescription);
		dest->pszAssemblyFileName = strcopy(src->pszAssemblyFileName);
		dest->pszGuid = strcopy(src->pszGuid);
		dest->versionMajor = src->versionMajor;
		dest->versionMinor = src->versionMinor;
	}

	internal unsafe static void addAssemblyInfoToTlbInfo(tagASSEMBLYINFO* dest, tagASSEMBLYINFO* src)
	{
		dest->pszDisplayName = strcopy(src->pszDisplayName);
		dest->pszName = strcopy(src->pszName);
		dest->pszInteropAssemblyFileName = strcopy(src->pszInteropAssemblyFileName);
		dest->pszAssemblyHelpDir = strcopy(src->pszAssemblyHelpDir);
		dest->isPrimaryInterop = src->isPrimaryInterop;
	}

	internal unsafe static void reportAssemblyCopyCaution(
		Exception e,
		string dirPath,
		sbyte* pszFileName
		)
	{
		string strCautionFileNotFound = null;

		if (e != null)
		{
			strCautionFileNotFound = "Could not copy " + new string(pszFileName) + " to " + dirPath;

			VeerunNativeMethods.addCautionInfo( 
				strCautionFileNotFound
				);

			VeerunNativeMethods.addCautionInfo("");

			VeerunNativeMethods.addCautionInfo(e.GetType().FullName);
			VeerunNativeMethods.addCautionInfo(e.Message);

			VeerunNativeMethods.disableCautionCancel();

			VeerunNativeMethods.reportCaution(
				"Failed to save the referenced .NET assemblies with the VEE program."
				);
		}

	}

	internal unsafe static void copyAssembliesToAppBase(tagASSEMBLYINFO* pHead)
	{
		sbyte* pszDirPath;

		pszDirPath = MarshalAndCopyStringToAnsi(Vee2NetWrapper.g_vee2NetWrapper.GetAppBaseDir());

		copyAssembliesToDirectory(pHead, pszDirPath);

		free(pszDirPath);
	}

	unsafe internal static sbyte* getTypeNameFromTypeIntPtr(void* intPtrType)
	{
		string				className;
		AssemblyReflector	reflector;
		sbyte*				pClassName;
		Vee2Net				vee2net = null;

		reflector = null;
		className = null;

		vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		reflector = TryAndGetAssemblyReflector(vee2net);

		className = reflector.GetTypeNameFromTypeIntPtr(new IntPtr(intPtrType));

		pClassName = MarshalAndCopyStringToAnsi(className);

		return pClassName;
	}

	unsafe internal static sbyte* GetAssemblyQualifiedTypeName(
		string typeName,
		string assemblyDisplayName
		)
	{
		sbyte*				pTypeName;
		string				tname;
		AssemblyReflector	reflector;
		Vee2Net				vee2net = null;
		Exception			e = null;

		reflector = null;
		tname = null;
		pTypeName = null;

		vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		reflector = TryAndGetAssemblyReflector(vee2net);

		try
		{
			tname = reflector.GetAssemblyQualifiedTypeName(typeName, assemblyDisplayName);

			if (tname != null)
			{
				pTypeName = MarshalAndCopyStringToAnsi(tname);
			}
		}
		catch (Exception ex)
		{
			e = ex;
		}

		return pTypeName;
	}

	unsafe internal static void* freeGCHandle(void* pGCHandle)
	{
		AssemblyReflector	reflector;
		Vee2Net				vee2net = null;

		reflector = null;

		if (pGCHandle == null)
		{
			return null;
		}

		vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		reflector = TryAndGetAssemblyReflector(vee2net);

		reflector.FreeGCHandle(
			(IntPtr)pGCHandle
			);

		return null;
	}

	unsafe internal static void freeAssemblyTypeInfo(tagASSEMTYPEINFO* pTypeInfo)
	{
		if (pTypeInfo == null)
		{
			return;
		}

		if (pTypeInfo->pszTypeName != null)
		{
			free(pTypeInfo->pszTypeName);
			pTypeInfo->pszTypeName = null;
		}

		if (pTypeInfo->pGCHandle != null)
		{
			pTypeInfo->pGCHandle = freeGCHandle(pTypeInfo->pGCHandle);
		}

		if (pTypeInfo->pAssemblyClassInfo != null)
		{
			freeAssemblyClassInfo(pTypeInfo->pAssemblyClassInfo);
			pTypeInfo->pAssemblyClassInfo = null;
		}

		free(pTypeInfo);
	}

	internal unsafe static void* freeAssemblyInfoList(tagASSEMBLYINFO* pHead)
	{
		tagASSEMBLYINFO*	p;
		tagASSEMBLYINFO*	t;

		p = pHead;

		while (p != null)
		{
			t = p->pNext;

			p->pNext = null;
			freeAssemblyInfo(p);

			p = t;
		}

		return null;
	}

	internal unsafe static void freeAssemblyInfo(tagASSEMBLYINFO* pAssemblyInfo)
	{
		freeAssemblyInfoGuts(pAssemblyInfo);

		free(pAssemblyInfo);
	}

	unsafe internal static void freeNameTreeNode(tagNameTreeNode* pNode)
	{
		if (pNode == null)
		{
			return;
		}

		if (pNode->pChildNode != null)
		{
			freeNameTreeNode(pNode->pChildNode);
		}

		if (pNode->pNextNode != null)
		{
			freeNameTreeNode(pNode->pNextNode);
		}

		free(pNode->sName);
		free(pNode);
	}

	unsafe internal static void ReleaseDotNetObjPropertyView(
		void* pGCHandle
		)
	{
		Vee2Net				vee2net = null;
		IntPtr				gchandle;
		Exception			e = null;

		if (pGCHandle == null)
		{
			return;
		}

		try
		{
			vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

			gchandle = (IntPtr)pGCHandle;

			vee2net.GetAssemblyReflector().FreeGCHandle(gchandle);
		}
		catch (Exception ex)
		{
			e = ex;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool ShowDotNetObjPropertyDialog(
		void* pIUnk,
		sbyte* objectName
		)
	{
		Vee2Net vee2net = null;
		IntPtr gchandle;
		Exception			e = null;

		if (pIUnk == null)
		{
			return false;
		}

		try
		{
			vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

			gchandle = (IntPtr)pIUnk;
			return vee2net.ShowPropertyDialog(
				gchandle,
				new string(objectName)
				);
		}
		catch (Exception ex)
		{
			e = ex;
		}

		return false;
	}

	unsafe internal static void* createDotNetContainerControl()
	{
		Vee2Net		vee2net = null;

		vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		void* pIUnkContainer;
		IntPtr iptrContainer = vee2net.CreateContainerControl();
		pIUnkContainer = iptrContainer.ToPointer();

		return pIUnkContainer;
	}

	unsafe internal static void releaseDotNetContainerControl(void* pContainer)
	{
		if (pContainer != null)
		{
			IntPtr iptrContainer;

			iptrContainer = (IntPtr)pContainer;

			Marshal.Release(iptrContainer);
		}
	}

	unsafe internal static void disposeDotNetControl(void* pIUnkControl)
	{
		Vee2Net		vee2net = null;

		if (pIUnkControl == null)
		{
			return;
		}

		vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		IntPtr gchandle;
		gchandle = (IntPtr)pIUnkControl;

		vee2net.DisposeDotNetControl(gchandle);
	}

	unsafe internal static void tryDisposeDotNetObject(void* pIUnk)
	{
		Vee2Net		vee2net = null;

		if (pIUnk == null)
		{
			return;
		}

		vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		IntPtr gchandle;
		gchandle = (IntPtr)pIUnk;

		vee2net.TryDisposeDotNetObject(gchandle);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool addDotNetControlToContainer(
		void* pIUnkContainer,
		void* pIUnkControl
		)
	{
		Vee2Net vee2net = null;

		if ((pIUnkContainer == null) || (pIUnkControl == null))
		{
			return false;
		}

		vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		IntPtr gchandle;
		gchandle = (IntPtr)pIUnkControl;

		IntPtr containerHandle;
		containerHandle = (IntPtr)pIUnkContainer;

		return vee2net.AddControlToContainer(containerHandle, gchandle);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	unsafe internal static bool removeDotNetControlFromContainer(
		void* pIUnkContainer,
		void* pIUnkControl
		)
	{
		Vee2Net vee2net = null;

		if ((pIUnkContainer == null) || (pIUnkControl == null))
		{
			return false;
		}

		vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		IntPtr gchandle;
		gchandle = (IntPtr)pIUnkControl;

		IntPtr containerHandle;
		containerHandle = (IntPtr)pIUnkContainer;

		return vee2net.RemoveControlFromContainer(containerHandle, gchandle);
	}

	internal static void setDotNetControlDesignMode(
			[MarshalAs(UnmanagedType.U1)] bool designMode
			)
	{
		Vee2Net		vee2net = null;

		vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();
		vee2net.SetControlDesignMode(designMode);
	}

	unsafe internal static void getDotNetControlExtent(
		void* pIUnkControl,
		int* w,
		int* h)
	{
		Vee2Net	vee2net = null;

		if (pIUnkControl == null)
			return;

		vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		IntPtr gchandle;

		gchandle = (IntPtr)pIUnkControl;

		Size size = vee2net.GetControlExtent(gchandle);

		*w = size.Width;
		*h = size.Height;
	}

	unsafe internal static void updateDotNetControlExtent(
		void* pIUnkContainer,
		void* pIUnkControl
		)
	{
		Vee2Net vee2net = null;
		if ((pIUnkContainer == null) || (pIUnkControl == null))
			return;

		vee2net = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject();

		IntPtr gchandle;
		gchandle = (IntPtr)pIUnkControl;

		IntPtr containerHandle;
		containerHandle = (IntPtr)pIUnkContainer;

		vee2net.UpdateControlExtent(
			containerHandle,
			gchandle
			);
	}
}
