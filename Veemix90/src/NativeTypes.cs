/*
 * Declares the native layouts that carry assembly, type, member and namespace information between
 * Module1 and the engine, chained through next pointers. It also declares the member-kind flags
 * and the engine's data type codes.
 */
using System;

// The native structs and enums that VEE's engine and Veemix90 share, as the C++ headers declared them.

/// <summary>Kinds of a .NET member (flags); the values match vee2net's MemberKind.</summary>
[Flags]
internal enum tagBROWSEKIND
{
	BROWSEKIND_METHOD = 0x1,
	BROWSEKIND_CONSTRUCTOR = 0x2,
	BROWSEKIND_FIELD = 0x4,
	BROWSEKIND_EVENT = 0x8,
	BROWSEKIND_ENUM = 0x10,
	BROWSEKIND_ARRAY = 0x20,
	/// <summary>
	/// The last three values are modifier bits added to a kind. A static field that can be read and
	/// written is 0x4 | 0x40 | 0x80 | 0x100 = 0x1C4.
	/// </summary>
	BROWSEKIND_MASK_STATIC = 0x40,
	BROWSEKIND_READABLE = 0x80,
	BROWSEKIND_WRITABLE = 0x100
}

/// <summary>VEE data types (VERMIX.H).</summary>
internal enum veeDataType
{
	/// <summary>
	/// The codes start at 1, so 0 names no VEE type.
	/// </summary>
	VERMIX_BYTE = 1,
	VERMIX_SHORT = 2,
	VERMIX_WORD = 3,
	VERMIX_INT = 4,
	VERMIX_LONG = 5,
	VERMIX_FLOAT = 6,
	VERMIX_DBL = 7,
	VERMIX_STRING = 8,
	VERMIX_BOOLEAN = 9
}

/// <summary>
/// Entries are chained through pNext. freeAssemblyInfoGuts frees the strings, type lists and tree
/// but leaves pSymbolTable alone.
/// </summary>
internal unsafe struct tagASSEMBLYINFO
{
	public tagASSEMBLYINFO* pNext;
	public sbyte* pszName;
	public sbyte* pszDisplayName;
	public sbyte* pszDescription;
	public sbyte* pszGuid;
	public sbyte* pszAssemblyFileName;
	public sbyte* pszInteropAssemblyFileName;
	public sbyte* pszAssemblyHelpDir;
	public sbyte* szVersion;
	public bool isPrimaryInterop;
	public ushort versionMajor;
	public ushort versionMinor;
	public uint lcid;
	public int numberOfNamespaces;
	public tagASSEMTYPEINFO* pClassTypeHead;
	public tagASSEMTYPEINFO* pInterfaceTypeHead;
	public tagASSEMTYPEINFO* pStructTypeHead;
	public void* pSymbolTable;
	/// <summary>
	/// Holds the root tagNameTreeNode behind a void pointer.
	/// </summary>
	public void* pvTree;
}

internal unsafe struct tagASSEMTYPEINFO
{
	public tagASSEMTYPEINFO* pNextType;
	public sbyte* pszTypeName;
	public void* pGCHandle;
	public tagASSEMBROWSEINFO* pAssemblyClassInfo;
}

internal unsafe struct tagASSEMBROWSEINFO
{
	public void* pvNext;
	public sbyte* pszDecoratedName;
	public void* pvMemberInfo;
	public tagBROWSEKIND bi;
}

internal unsafe struct tagTYPELIBINFO
{
	public sbyte* pszTLibName;
	public sbyte* pszTLibDescription;
	public sbyte* pszTLibGUID;
	public sbyte* pszTLibFileName;
	public ushort TLibversionMajor;
	public ushort TLibversionMinor;
	public uint TLibLCID;
}

/// <summary>
/// The nodes form a first-child, next-sibling tree, and each sibling chain holds one level of
/// namespace names.
/// </summary>
internal unsafe struct tagNameTreeNode
{
	public sbyte* sName;
	public tagNameTreeNode* pChildNode;
	public tagNameTreeNode* pNextNode;
}

internal struct tagBITMAPINFOHEADER
{
	public uint biSize;
	public int biWidth;
	public int biHeight;
	public ushort biPlanes;
	public ushort biBitCount;
	public uint biCompression;
	public uint biSizeImage;
	public int biXPelsPerMeter;
	public int biYPelsPerMeter;
	public uint biClrUsed;
	public uint biClrImportant;
}

/// <summary>An instrument manager tree item as VEE's engine reads it.</summary>
internal unsafe struct VTV_ITEM
{
	public void* hItem;
	public void* pszText;
	public short iImage;
	public void* pParam;
}

/// <summary>One entry of the IntelliPrompt member-list pool that VEE's engine fills.</summary>
internal unsafe struct _IntelliPromptMemberListPoolItem
{
	public sbyte* pszText;
	public sbyte* pszDescription;
	public sbyte* pszInsertText;
	public int imageIndex;
}

/// <summary>
/// These three structs have no fields and serve only as pointer target types.
/// </summary>
internal struct IUnknown
{
}

internal struct IDispatch
{
}

internal struct HWND__
{
}
