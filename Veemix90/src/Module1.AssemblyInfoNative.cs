/*
 * Moves what vee2net's reflection finds about an assembly into native tagASSEMBLYINFO entries, and
 * frees that memory again. The entries' strings, type lists and namespace tree are all allocated
 * with Module1's malloc and calloc. ManagedToUnmanagedAssemblyInfo frees an entry's old type lists
 * before it builds new ones. updateNamespaceTree reads the type names in those lists, so its tree
 * is current only when it is called after them. copyAssembliesToDirectory walks a chain of
 * entries, and getBasicInteropAssemblyInfoFromRegKey fills one entry from a type library's
 * registry key.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using Agilent.Vee.Vee2NetInterop;
using Microsoft.Win32;

// The native half of the assembly information: filling, freeing and copying tagASSEMBLYINFO entries.
internal partial class Module1
{
	/// <summary>
	/// Copies what vee2net found about an assembly into its native entry: name, description,
	/// interop flag, namespace count and the class, interface and struct type lists.
	/// </summary>
	internal unsafe static void ManagedToUnmanagedAssemblyInfo(ManagedAssemblyInfo mai, tagASSEMBLYINFO* pAssemblyInfo)
	{
		AssemblyReflector reflector = Vee2NetWrapper.g_vee2NetWrapper.GetVee2NetObject().GetAssemblyReflector();

		// Name and description are written only while they are null, so a value already in the
		// entry is kept and nothing is allocated over it.
		if (pAssemblyInfo->pszName == null)
			pAssemblyInfo->pszName = MarshalAndCopyStringToAnsi(mai.Name);
		if (pAssemblyInfo->pszDescription == null)
			pAssemblyInfo->pszDescription = MarshalAndCopyStringToAnsi(mai.Description);
		pAssemblyInfo->isPrimaryInterop = mai.IsPrimaryInterop;
		pAssemblyInfo->numberOfNamespaces = mai.TopLevelNamespaces.Count;

		// The old lists are freed first, because the three assignments below overwrite the heads
		// and would leave the old nodes unreachable.
		freeAssemblyTypeInfoList(pAssemblyInfo);
		pAssemblyInfo->pClassTypeHead = AssemblyTypeInfoList(reflector, mai.ClassTypes);
		pAssemblyInfo->pInterfaceTypeHead = AssemblyTypeInfoList(reflector, mai.InterfaceTypes);
		pAssemblyInfo->pStructTypeHead = AssemblyTypeInfoList(reflector, mai.StructTypes);
	}

	/// <summary>
	/// Walks the handles from last to first and puts each new node in front, so the list keeps the
	/// ArrayList's order: handles A, B, C give C, then B→C, then A→B→C. An empty ArrayList gives
	/// null.
	/// </summary>
	unsafe static tagASSEMTYPEINFO* AssemblyTypeInfoList(AssemblyReflector reflector, ArrayList typeHandles)
	{
		tagASSEMTYPEINFO* head = null;

		for (int idx = typeHandles.Count - 1; idx >= 0; idx--)
		{
			tagASSEMTYPEINFO* t = (tagASSEMTYPEINFO*)calloc(1, (uint)sizeof(tagASSEMTYPEINFO));
			IntPtr typeHandle = (IntPtr)typeHandles[idx];

			t->pszTypeName = MarshalAndCopyStringToAnsi(reflector.GetTypeNameFromTypeIntPtr(typeHandle));
			t->pGCHandle = typeHandle.ToPointer();
			t->pNextType = head;
			head = t;
		}
		return head;
	}

	/// <summary>
	/// Builds the tree of the namespaces that the assembly's types stand in.
	/// </summary>
	internal unsafe static void updateNamespaceTree(tagASSEMBLYINFO* pAssemblyInfo)
	{
		tagNameTreeNode* root = null;
		tagASSEMTYPEINFO*[] heads = { pAssemblyInfo->pClassTypeHead, pAssemblyInfo->pInterfaceTypeHead, pAssemblyInfo->pStructTypeHead };

		freeNameTreeNode((tagNameTreeNode*)pAssemblyInfo->pvTree);
		foreach (tagASSEMTYPEINFO* head in heads)
		{
			for (tagASSEMTYPEINFO* t = head; t != null; t = t->pNextType)
			{
				string typeName = new string(t->pszTypeName);
				// Only the part before the last dot is a namespace path, so a type name with no
				// dot adds nothing, and a type's own name never becomes a node.
				int idx = typeName.LastIndexOf('.');
				if (idx < 0)
					continue;

				// level points at a link slot (root, a parent's pChildNode or a sibling's
				// pNextNode), so a new node goes straight into the empty slot. For A.B.X and then
				// A.D.Y, the second pass finds A, steps from B to B's empty pNextNode and puts D
				// there.
				tagNameTreeNode** level = &root;
				foreach (string name in typeName.Substring(0, idx).Split('.'))
				{
					while (*level != null && new string((*level)->sName) != name)
						level = &(*level)->pNextNode;
					if (*level == null)
					{
						*level = (tagNameTreeNode*)calloc(1, (uint)sizeof(tagNameTreeNode));
						(*level)->sName = MarshalAndCopyStringToAnsi(name);
					}
					level = &(*level)->pChildNode;
				}
			}
		}
		pAssemblyInfo->pvTree = root;
	}

	unsafe static void freeAssemblyTypeInfoList(tagASSEMBLYINFO* pAssemblyInfo)
	{
		tagASSEMTYPEINFO*[] heads = { pAssemblyInfo->pClassTypeHead, pAssemblyInfo->pInterfaceTypeHead, pAssemblyInfo->pStructTypeHead };

		// The next pointer is read before each node is freed. The heads are nulled afterwards, so
		// a repeated call frees nothing twice.
		foreach (tagASSEMTYPEINFO* head in heads)
		{
			tagASSEMTYPEINFO* next;
			for (tagASSEMTYPEINFO* t = head; t != null; t = next)
			{
				next = t->pNextType;
				freeAssemblyTypeInfo(t);
			}
		}
		pAssemblyInfo->pClassTypeHead = pAssemblyInfo->pInterfaceTypeHead = pAssemblyInfo->pStructTypeHead = null;
	}

	/// <summary>
	/// Frees everything an entry owns, but not the entry itself nor the engine's symbol table.
	/// </summary>
	internal unsafe static void freeAssemblyInfoGuts(tagASSEMBLYINFO* pAssemblyInfo)
	{
		if (pAssemblyInfo == null)
			return;

		sbyte*[] strings = { pAssemblyInfo->pszName, pAssemblyInfo->pszDisplayName, pAssemblyInfo->pszDescription,
			pAssemblyInfo->pszGuid, pAssemblyInfo->pszAssemblyFileName, pAssemblyInfo->pszInteropAssemblyFileName,
			pAssemblyInfo->pszAssemblyHelpDir, pAssemblyInfo->szVersion };
		// free skips null pointers, so fields that were never set need no check. Nulling them
		// afterwards lets ManagedToUnmanagedAssemblyInfo, which fills name and description only
		// when they are null, fill them again.
		foreach (sbyte* s in strings)
			free(s);
		pAssemblyInfo->pszName = pAssemblyInfo->pszDisplayName = pAssemblyInfo->pszDescription = pAssemblyInfo->pszGuid = null;
		pAssemblyInfo->pszAssemblyFileName = pAssemblyInfo->pszInteropAssemblyFileName = null;
		pAssemblyInfo->pszAssemblyHelpDir = pAssemblyInfo->szVersion = null;

		freeAssemblyTypeInfoList(pAssemblyInfo);
		freeNameTreeNode((tagNameTreeNode*)pAssemblyInfo->pvTree);
		pAssemblyInfo->pvTree = null;
	}

	/// <summary>
	/// A class's information is the list of its members' browse information.
	/// </summary>
	internal unsafe static void freeAssemblyClassInfo(tagASSEMBROWSEINFO* pAssemblyClassInfo)
	{
		freeAssemblyBrowseInfoList(pAssemblyClassInfo);
	}

	/// <summary>
	/// Copies each assembly's file (the interop assembly for a COM type library) into the directory.
	/// </summary>
	internal unsafe static void copyAssembliesToDirectory(tagASSEMBLYINFO* pHead, sbyte* pszDirPath)
	{
		string dirPath = new string(pszDirPath);

		for (tagASSEMBLYINFO* p = pHead; p != null; p = p->pNext)
		{
			// An entry with a GUID came from a type library, so its interop assembly file is
			// copied. An entry with no such file name is skipped.
			sbyte* pszFileName = (p->pszGuid != null) ? p->pszInteropAssemblyFileName : p->pszAssemblyFileName;
			if (pszFileName == null)
				continue;
			try
			{
				string fileName = new string(pszFileName);
				string target = Path.Combine(dirPath, Path.GetFileName(fileName));
				// Comparing full paths keeps a file that is already in the directory from being
				// copied onto itself. File.Copy overwrites any other file of that name.
				if (Path.GetFullPath(fileName) != Path.GetFullPath(target))
					File.Copy(fileName, target, true);
			}
			catch (Exception e)
			{
				reportAssemblyCopyCaution(e, dirPath, pszFileName);
			}
		}
	}

	/// <summary>
	/// Reads a type library's registration (HKCR\TypeLib\{guid}): one version, its description, language,
	/// file, help directory and primary interop assembly.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool getBasicInteropAssemblyInfoFromRegKey(RegistryKey typeLibKey, tagASSEMBLYINFO* pAssemblyInfo, int versionIndex)
	{
		string[] versions = typeLibKey.GetSubKeyNames();
		// versionIndex picks the N-th version subkey. An index past the last one returns false and
		// leaves the entry untouched.
		if (versionIndex >= versions.Length)
			return false;

		using (RegistryKey versionKey = typeLibKey.OpenSubKey(versions[versionIndex]))
		{
			string[] version = versions[versionIndex].Split('.');
			// Version subkey names are hexadecimal: "1.a" gives major 1 and minor 10, and a name
			// with no dot gives minor 0.
			pAssemblyInfo->versionMajor = Convert.ToUInt16(version[0], 16);
			pAssemblyInfo->versionMinor = (version.Length > 1) ? Convert.ToUInt16(version[1], 16) : (ushort)0;
			pAssemblyInfo->pszDescription = MarshalAndCopyStringToAnsi((string)versionKey.GetValue(""));
			pAssemblyInfo->pszDisplayName = MarshalAndCopyStringToAnsi((string)versionKey.GetValue("PrimaryInteropAssemblyName"));
			pAssemblyInfo->isPrimaryInterop = pAssemblyInfo->pszDisplayName != null;

			string codeBase = (string)versionKey.GetValue("PrimaryInteropAssemblyCodeBase");
			if (codeBase != null)
				pAssemblyInfo->pszInteropAssemblyFileName = MarshalAndCopyStringToAnsi(new Uri(codeBase).LocalPath);

			foreach (string name in versionKey.GetSubKeyNames())
			{
				using (RegistryKey subKey = versionKey.OpenSubKey(name))
				{
					uint lcid;
					if (string.Equals(name, "HELPDIR", StringComparison.OrdinalIgnoreCase))
						pAssemblyInfo->pszAssemblyHelpDir = MarshalAndCopyStringToAnsi((string)subKey.GetValue(""));
					else if (pAssemblyInfo->pszAssemblyFileName == null && uint.TryParse(name, System.Globalization.NumberStyles.HexNumber, null, out lcid))
					{
						RegistryKey win32 = subKey.OpenSubKey("win32");
						if (win32 != null)
						{
							pAssemblyInfo->lcid = lcid;
							pAssemblyInfo->pszAssemblyFileName = MarshalAndCopyStringToAnsi((string)win32.GetValue(""));
							win32.Close();
						}
					}
				}
			}
		}
		return true;
	}
}
