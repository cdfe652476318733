/*
 * Lets native code drive the function browser, load and save bitmaps, and find instrument samples
 * through plain C-style entry points. Each browser function converts zero-terminated byte strings
 * and integer keys to managed strings, looks up the browser service through ServiceManager and
 * forwards the call, doing nothing (or returning null or false) when the service is not
 * registered. Managed objects go back to native code as GCHandle pointers, which keep them
 * reachable until SFOBInternal_ReleaseGCHandlePointer frees them. The image functions convert
 * between the bottom-up row order of a device-independent bitmap and the top-down rows of a GDI+
 * Bitmap. The bitmap headers and pixel buffers they hand out come from the C runtime allocator, so
 * the caller frees them with free.
 */
using System;
using Agilent.Vee;
using Agilent.Vee.Ide;
using Agilent.Vee.Ide.FobApi;
using Agilent.Vee.Ide.Services;
using Agilent.Vee.Ide.ToolWindows;
using Agilent.Vee.Services;
using Agilent.Vee.ObjectModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

unsafe static partial class Module1
{
    #region FobApi
    unsafe internal static void SFOBInternal_AddRootToCategory(sbyte* nodeName, sbyte* nodeKey, sbyte* imageKey, bool shouldHaveGrandson)
    {
        IFOBInternal fobInternal = null;
        string nameManagedStr = null;
        string imgfileNameManagedStr = null;
        string keyManagedStr = null;

        // The service is looked up again on every call rather than cached, so a service registered
        // or removed later is picked up on the next call.
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            // new string(sbyte*) reads bytes up to the first zero byte, so each pointer must be
            // non-null and zero-terminated.
            nameManagedStr = new string(nodeName);
            imgfileNameManagedStr = new string(imageKey);
            keyManagedStr = new string(nodeKey);
            // The service takes the key before the image key, while the native caller passes the
            // image key last; the arguments are reordered here.
            fobInternal.AddRootToCategory(nameManagedStr, keyManagedStr, imgfileNameManagedStr, shouldHaveGrandson);
        }
    }
    unsafe internal static void* SFOBInternal_GetRootInCategoryByName(sbyte* nodeName)
    {
        IFOBInternal fobInternal = null;
        string nameManagedStr = null;
        void* nodePointer;
        ICategoryNode categoryNode = null;
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            nameManagedStr = new string(nodeName);
            categoryNode = fobInternal.GetRootInCategoryByName(nameManagedStr);
            // The handle pins nothing but keeps the node alive until the pointer is passed to
            // SFOBInternal_ReleaseGCHandlePointer. A lookup that finds nothing still yields a
            // non-null handle whose target is null, which the child and add functions below treat
            // as an absent node.
            nodePointer = ((IntPtr)GCHandle.Alloc(categoryNode)).ToPointer();
        }
        else
            nodePointer = null;
        return nodePointer;
    }
    unsafe internal static void* SFOBInternal_GetRootInCategoryByKey(int key)//currently int is the key numeric, not string
    {
        IFOBInternal fobInternal = null;
        void* nodePointer;
        ICategoryNode categoryNode = null;

        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            // The numeric key becomes its decimal text, e.g. 42 becomes "42" and -5 becomes "-5",
            // to match the service's string keys.
            categoryNode = fobInternal.GetRootInCategoryByKey(Convert.ToString(key));
            nodePointer = ((IntPtr)GCHandle.Alloc(categoryNode)).ToPointer();
        }
        else
            nodePointer = null;
        return nodePointer;
    }
    unsafe internal static void* SFOBInternal_GetChildInCategoryByStringKey(void* parentNode, sbyte* childKey)
    {
        IFOBInternal fobInternal = null;
        object parentObj = null;
        void* nodePointer;
        ICategoryNode childCategoryNode = null;
        ICategoryNode parentCategoryNode = null;

        // parentNode must be a pointer produced by one of the GCHandle-returning functions here
        // and not yet released; a null pointer makes GCHandle.FromIntPtr throw.
        parentObj = GCHandle.FromIntPtr(new IntPtr(parentNode)).Target;
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if ((parentObj != null) && (fobInternal != null))
        {
            parentCategoryNode = (ICategoryNode)parentObj;
            childCategoryNode = fobInternal.GetChildInCategoryByKey(parentCategoryNode, new string(childKey));
            // Every call allocates a new handle, even for a node already handed out, so each
            // returned pointer needs its own release.
            nodePointer = ((IntPtr)GCHandle.Alloc(childCategoryNode)).ToPointer();
        }
        else
            nodePointer = null;

        return nodePointer;
    }
    unsafe internal static void* SFOBInternal_GetChildInCategoryByNumberKey(void* parentNode, int childKey)
    {
        IFOBInternal fobInternal = null;
        object parentObj = null;
        void* nodePointer;
        ICategoryNode childCategoryNode = null;
        ICategoryNode parentCategoryNode = null;

        parentObj = GCHandle.FromIntPtr(new IntPtr(parentNode)).Target;
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if ((parentObj != null) && (fobInternal != null))
        {
            parentCategoryNode = (ICategoryNode)parentObj;
            // Same lookup as the string-key variant, with the integer converted to decimal text
            // first, e.g. 7 becomes "7".
            childCategoryNode = fobInternal.GetChildInCategoryByKey(parentCategoryNode, Convert.ToString(childKey));
            nodePointer = ((IntPtr)GCHandle.Alloc(childCategoryNode)).ToPointer();
        }
        else
            nodePointer = null;

        return nodePointer;
    }
    /// <summary>
    /// Frees a handle from any of the GCHandle-returning functions in this file, including
    /// sample-finder handles. Each pointer must be released exactly once, and it must not be used
    /// after that.
    /// </summary>
    unsafe internal static void SFOBInternal_ReleaseGCHandlePointer(void* voidPtrFromGCHandleAlloc)
    {
        if (voidPtrFromGCHandleAlloc == null)
        {
            throw new ArgumentNullException("voidPtrFromGCHandleAlloc");
        }
        // The explicit cast from IntPtr rebuilds the same handle that GCHandle.FromIntPtr would
        // return.
        GCHandle gcHandles = (GCHandle)new IntPtr(voidPtrFromGCHandleAlloc);
        gcHandles.Free();
    }
    unsafe internal static void SFOBInternal_AddChildToNode(void* node, sbyte* itemName, sbyte* itemKey, sbyte* imageKey, bool shouldHaveGrandson)
    {
        IFOBInternal fobInternal = null;
        object nodeObj = null;
        ICategoryNode nodeInCSharp = null;
        // Unlike the lookup functions, a null node is rejected with an exception here instead of
        // being ignored.
        if (node == null)
        {
            throw new ArgumentNullException("node");
        }
        nodeObj = GCHandle.FromIntPtr(new IntPtr(node)).Target;
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        // A handle whose target is null, as returned when a lookup found nothing, makes the call a
        // no-op.
        if ((nodeObj != null) && (fobInternal != null))
        {
            nodeInCSharp = (ICategoryNode)nodeObj;
            fobInternal.AddChildToCategory(nodeInCSharp, new string(itemName), new string(itemKey), new string(imageKey), shouldHaveGrandson);
        }
    }
    unsafe internal static void SFOBInternal_DeleteChildNode(void* node, sbyte* itemKey)
    {
        IFOBInternal fobInternal = null;
        object nodeObj = null;
        ICategoryNode nodeInCSharp = null;
        if (node == null)
        {
            throw new ArgumentNullException("node");
        }
        nodeObj = GCHandle.FromIntPtr(new IntPtr(node)).Target;
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if ((nodeObj != null) && (fobInternal != null))
        {
            nodeInCSharp = (ICategoryNode)nodeObj;
            // The child is identified by its key string, not by its handle.
            fobInternal.DeleteChildNode(nodeInCSharp, new string(itemKey));
        }
    }
    unsafe internal static void SFOBInternal_AddToFunctionListWithStringKey(sbyte* functionName, sbyte* key, sbyte* imageKey, sbyte* newImageKey)
    {
        IFOBInternal fobInternal = null;
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            // The native caller passes the function name first, but the service expects the key
            // first, so the first two arguments swap places.
            fobInternal.AddToFunctionList(new string(key), new string(functionName), new string(imageKey), new string(newImageKey));
        }
    }
    unsafe internal static void SFOBInternal_AddToFunctionListWithIntKey(sbyte* functionName, int key, sbyte* imageKey, sbyte* newImageKey)
    {
        IFOBInternal fobInternal = null;
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            // The integer key is converted to decimal text before forwarding, e.g. 12 becomes
            // "12".
            fobInternal.AddToFunctionList(Convert.ToString(key), new string(functionName), new string(imageKey), new string(newImageKey));
        }
    }
    /// <summary>
    /// The Begin and End calls are forwarded separately, so any pairing between them is kept by the
    /// native caller, not here.
    /// </summary>
    internal static void SFOBInternal_BeginAddAllToFunctionList()
    {
        IFOBInternal fobInternal = null;
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            fobInternal.BeginAddAllToFunctionList();
        }
    }
    internal static void SFOBInternal_EndAddAllToFunctionList()
    {
        IFOBInternal fobInternal = null;

        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            fobInternal.EndAddAllToFunctionList();
        }
    }
    unsafe internal static void SFOBInternal_EndUpdateDescription(sbyte* funcName, sbyte* desc)
    {
        IFOBInternal fobInternal = null;

        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            fobInternal.EndUpdateDescription(new string(funcName), new string(desc));
        }
    }
    /// <summary>
    /// The 16-bit word is passed unchanged; what its bits mean is decided by the service.
    /// </summary>
    internal static void SFOBInternal_SetStatusOfButtons(ushort controlWord)
    {
        IFOBInternal fobInternal = null;

        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            fobInternal.SetStatusOfButtons(controlWord);
        }
    }
    internal static void SFOBInternal_BeginModifyFunctionList()
    {
        IFOBInternal fobInternal = null;

        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            fobInternal.BeginModifyFunctionList();
        }
    }
    internal static void SFOBInternal_EndAddToFunctionList(int keyOfCategoryNode)
    {
        IFOBInternal fobInternal = null;

        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            // The category key arrives as an integer and is forwarded as its decimal text.
            fobInternal.EndAddToFunctionList(Convert.ToString(keyOfCategoryNode));
        }
    }
    internal static void SFOBInternal_EndRemoveInFunctionList(int keyOfCategoryNode)
    {
        IFOBInternal fobInternal = null;

        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            fobInternal.EndRemoveInFunctionList(Convert.ToString(keyOfCategoryNode));
        }
    }
    internal static void SFOBInternal_EndRenameInFunctionList(int keyOfCategoryNode)
    {
        IFOBInternal fobInternal = null;

        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            fobInternal.EndRenameInFunctionList(Convert.ToString(keyOfCategoryNode));
        }
    }
    unsafe internal static bool SFOBInternal_IsActive()
    {
        IFOBInternal fobInternal = null;

        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        // Returns false both when the service is missing and when it reports itself inactive, so
        // callers cannot tell the two cases apart.
        if ((fobInternal != null) && fobInternal.IsActivated())
            return true;
        else
            return false;
    }
    internal static void SFOBInternal_BeginModifyCategoryTree(int ModifyType)
    {
        IFOBInternal fobInternal = null;
        ModifyCategoryTreeTypes modifyType;

        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            // The integer is cast straight to the enum without a range check, so values that no
            // enum member names are forwarded as they are.
            modifyType = (ModifyCategoryTreeTypes)ModifyType;
            fobInternal.BeginModifyCategoryTree(modifyType);
        }
    }
    /// <summary>
    /// A null node is forwarded as null. A non-null handle whose target is null makes no call at
    /// all, so the modification started by BeginModifyCategoryTree gets no end call in that case.
    /// </summary>
    unsafe internal static void SFOBInternal_EndModfiyCategoryTree(void* node)
    {
        IFOBInternal fobInternal = null;
        object nodeObj=null;
        ICategoryNode nodeInCSharp = null;

        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            if (node != null)
            {
                nodeObj = GCHandle.FromIntPtr(new IntPtr(node)).Target;
                if (nodeObj != null)
                {
                    nodeInCSharp = (ICategoryNode)nodeObj;
                    fobInternal.EndModifyCategoryTree(nodeInCSharp);
                }
            }
            else
            {
                fobInternal.EndModifyCategoryTree(null);
            }
        }
    }
    internal static void SFOBInternal_RefreshFob()
    {
        IWindowManager windowManager = null;
        IFOBInternal fobInternal;
        IToolWindow mainFob = null;

        fobInternal = null;
        // The window manager is checked before the browser service because the refresh depends on
        // the tool window's state, not only on the service.
        windowManager = (IWindowManager)ServiceManager.Instance.GetService(typeof(SWindowManager));

        if ((windowManager != null) && windowManager.ToolWindows.Contains(ToolWindowId.FunctionAndObjectBrowserWindow))
        {
            mainFob = windowManager.ToolWindows[ToolWindowId.FunctionAndObjectBrowserWindow];
            if ((mainFob != null) && mainFob.Active)//Only refresh the tree when the user is using it, since it will clear the tree out when activated.
            {
                fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
                if (fobInternal != null)
                {
                    fobInternal.RefreshFob();
                }
            }
        }
    }
    internal static void SFOBInternal_ShowCustomFob(bool userFuncOnly)
    {
        ICommandBarManager commandBarManager = null;
        commandBarManager = (ICommandBarManager)ServiceManager.Instance.GetService(typeof(SCommandBarManager));

        if (commandBarManager != null)
        {
            // True raises the user-function browser command and false raises the event browser
            // command; both go through the command bar rather than the browser service.
            if ((userFuncOnly == true))
            {
                commandBarManager.RaiseCommand("Internal.UserFunctionBrowser");
            }
            else
            {
                commandBarManager.RaiseCommand("Internal.EventBrowser");
            }
        }
    }
    static unsafe internal void SFOBInternal_SetTitle(sbyte* title)
    {
        IFOBInternal fobInternal;
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            fobInternal.SetTitle(new string(title));
        }
    }
    internal static void SFOBInternal_RaiseContextMenuEvent()
    {
        IFOBInternal fobInternal;
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            fobInternal.RaiseContextMenuEvent();
        }
    }
    unsafe internal static bool SFOBInternal_RaiseContextMenuIsClicked()
    {
        IFOBInternal fobInternal;
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            // When the service is missing, these query wrappers return false, the same as a
            // negative answer.
            return fobInternal.RaiseContextMenuIsClicked();
        }
        return false;
    }

    unsafe internal static bool SFOBInternal_ShowEventHandlerMessageEvent()
    {
        IFOBInternal fobInternal;
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            return fobInternal.ShowEventHandlerMessageEvent();
        }
        return false;
    }
    unsafe internal static void SFOBInternal_ShowAlreadyExistsMessageEvent(sbyte* name)
    {
        IFOBInternal fobInternal;
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            fobInternal.ShowAlreadyExistsMessageEvent(new string(name));
        }
    }
    unsafe internal static bool SFOBInternal_IsFirstTime()
    {
        IFOBInternal fobInternal;
        fobInternal = (IFOBInternal)ServiceManager.Instance.GetService(typeof(SFOBInternal));
        if (fobInternal != null)
        {
            return fobInternal.IsFirstTime();
        }
        return false;

    }
    /// <summary>
    /// Writes raw 24-bit pixel rows to a JPEG file and returns 1 on success, or 0 when any step
    /// throws, e.g. for a zero or negative width or height, which the Bitmap constructor rejects.
    /// Only the header's width and height are read; pData must hold height rows laid out with the
    /// same stride that GDI+ uses for a 24-bit bitmap of that width.
    /// </summary>
    unsafe internal static int VeeSaveImage(sbyte* filename, tagBITMAPINFOHEADER* pHeader, byte* pData)
    {
        System.Drawing.Bitmap bitmap = null;
        int begin;//begin of copying
        int end;//end of copying
        System.Drawing.Imaging.BitmapData data = null;
        int oneLineSize;

        tagBITMAPINFOHEADER* header = pHeader;
        end = header->biHeight;
        begin = 0;
        bitmap = null;
        try
        {
            bitmap = new System.Drawing.Bitmap(header->biWidth, header->biHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, header->biWidth, header->biHeight), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            // The GDI+ stride is the row size rounded up to four bytes, e.g. width 10 gives 30
            // bytes padded to 32, and the same stride is assumed for the source rows.
            oneLineSize = data.Stride;
            byte* p = (byte*)data.Scan0.ToPointer();
            while (begin < end)
            {
                // Source rows are bottom-up, as in a DIB, so source row begin goes to destination
                // row end-begin-1; for height 3, rows 0, 1 and 2 land in rows 2, 1 and 0.
                memcpy(p + ((end - begin - 1) * oneLineSize), pData + (begin * oneLineSize), (uint)oneLineSize);
                begin++;
            }
            bitmap.UnlockBits(data);
            bitmap.Save(new string(filename), System.Drawing.Imaging.ImageFormat.Jpeg);
            return 1;
        }
        catch (Exception)
        {
            return 0;
        }
        finally
        {
            // The bitmap is disposed on both success and failure, after the file has been written
            // or the attempt has failed.
            if (bitmap != null)
            {
                bitmap.Dispose();
            }
        }
    }
    /// <summary>
    /// Returns a GDI bitmap handle made from a named resource, or null when
    /// IdeResourcesInterop.Instance is null.
    /// </summary>
    unsafe internal static void* LoadManagedImageFromResource(sbyte* imageName)
    {
        IdeResourcesInterop resourcesInterop = null;

        resourcesInterop = IdeResourcesInterop.Instance;
        if (resourcesInterop != null)
        {
            System.Drawing.Image image = ((System.Drawing.Image)(IdeResourcesInterop.GetBitmapResourceByName(new string(imageName), false)));
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(image);
            // GetHbitmap creates a separate GDI object, so disposing the managed Bitmap next does
            // not affect it; the caller owns the handle and must release it with DeleteObject.
            System.IntPtr hobject = bitmap.GetHbitmap();
            bitmap.Dispose();
            return hobject.ToPointer();
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Returns a calloc-allocated BITMAPINFOHEADER and stores a malloc-allocated pixel buffer in
    /// *pData; the caller frees both with free. On failure it returns null after freeing whatever
    /// it allocated. The catch block reads *pData, so the caller must set it to null before the
    /// call.
    /// </summary>
    unsafe internal static void* LoadImageFromResource(sbyte* imageName, byte** pData)//will allocate the pData
    {
        tagBITMAPINFOHEADER* returnValue = null;
        System.Drawing.Bitmap bitmap = null;
        System.Drawing.Imaging.BitmapData data = null;
        int i;
        int end;//end of copying
        int oneLineSize;
        tagBITMAPINFOHEADER* tempHeader;
        IdeResourcesInterop resourcesInterop = null;

        bitmap = null;
        data = null;

        resourcesInterop = IdeResourcesInterop.Instance;
        if (resourcesInterop == null)
        {
            return null;
        }

        returnValue = null;
        tempHeader = null;
        bitmap = null;
        try
        {
            if (resourcesInterop != null)
            {
                bitmap = new System.Drawing.Bitmap(IdeResourcesInterop.GetBitmapResourceByName(new string(imageName), true));
            }
            else
            {
                throw new ArgumentNullException("resourcesInterop");
            }
            //create the header
            returnValue = (tagBITMAPINFOHEADER*)calloc(1, (uint)sizeof(tagBITMAPINFOHEADER));
            // calloc zeroes the header, so any field not set below stays 0.
            if (returnValue == null)
            {
                throw new OutOfMemoryException();
            }
            //look at bitmap.Palette.Entries. If none, two colors
            //used, black and white (1 bit per pixel). If some, could
            //be 4, 8, 16, 24.
            //This actually looks at the Bitmap.PixelFormat property
            //but would need to translate format to bpp.
            returnValue->biBitCount = (ushort)System.Drawing.Image.GetPixelFormatSize(bitmap.PixelFormat);
            returnValue->biXPelsPerMeter = 0;//these two are unused anyway
            returnValue->biYPelsPerMeter = 0;
            returnValue->biClrImportant = 0;
            returnValue->biHeight = bitmap.Height;
            // The BMP format requires exactly one plane.
            returnValue->biPlanes = 1;
            returnValue->biSize = (uint)sizeof(tagBITMAPINFOHEADER);
            // Each row is rounded up to a multiple of 32 bits. For width 10 at 24 bits: 240 + 31 =
            // 271, masked to 256 bits, shifted to 32 bytes, so height 5 gives 160 bytes.
            returnValue->biSizeImage = (uint)((((bitmap.Width * (int)returnValue->biBitCount + 31) & ~31) >> 3) * bitmap.Height);
            returnValue->biWidth = bitmap.Width;
            returnValue->biClrUsed = 0;//unused for DIBs, used for DDBs (both 0 cases recompute from Palette.Entries.Length)
            returnValue->biCompression = 0;//BI_RGB

            // The bits are locked in the bitmap's own pixel format, so the copied bytes match
            // biBitCount without conversion.
            data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);
            *pData = (byte*)malloc((uint)(data.Stride * data.Height));
            if (*pData == null)
            {
                throw new OutOfMemoryException();
            }
            end = data.Height;
            oneLineSize=data.Stride;
            i=0;
            byte* p = (byte*)data.Scan0.ToPointer();
            while (i<end) {
                    // This is the reverse of the flip in VeeSaveImage: top-down row i goes to
                    // buffer row end-i-1, which gives the bottom-up order a DIB expects.
                    memcpy(*pData + (i * oneLineSize), p + ((end - i - 1) * oneLineSize), (uint)oneLineSize);
                    i++;
            }

            bitmap.UnlockBits(data);
            // The header pointer is only published after every step has succeeded, so the catch
            // path never hands out a partly filled header.
            tempHeader = returnValue;
        }
        catch (Exception)
        {
            if (returnValue != null)
            {
                free(returnValue);
            }
            if (*pData != null)
            {
                free(*pData);
            }
            return null;
        }
        finally
        {
            if (bitmap != null)
            {
                bitmap.Dispose();
            }
        }
        return tempHeader;
    }
    /// <summary>
    /// Same contract as LoadImageFromResource, except that the bitmap is read from a file path. It
    /// still returns null when IdeResourcesInterop.Instance is null, even though the file is read
    /// directly.
    /// </summary>
    unsafe internal static void* LoadImageFromFile(sbyte* imageName, byte** pData)//will allocate the pData
    {
        tagBITMAPINFOHEADER* returnValue = null;
        System.Drawing.Bitmap bitmap = null;
        System.Drawing.Imaging.BitmapData data = null;
        int i;
        int end;//end of copying
        int oneLineSize;
        tagBITMAPINFOHEADER* tempHeader;
        IdeResourcesInterop resourcesInterop = null;

        bitmap = null;
        data = null;

        resourcesInterop = IdeResourcesInterop.Instance;
        if (resourcesInterop == null)
        {
            return null;
        }

        returnValue = null;
        tempHeader = null;
        bitmap = null;
        try
        {
            if (resourcesInterop != null)
            {
                // The second argument asks GDI+ to apply the color correction embedded in the
                // file.
                bitmap = new System.Drawing.Bitmap(new string(imageName), true);
            }
            else
            {
                throw new ArgumentNullException("resourcesInterop");
            }
            //create the header
            returnValue = (tagBITMAPINFOHEADER*)calloc(1, (uint)sizeof(tagBITMAPINFOHEADER));
            if (returnValue == null)
            {
                throw new OutOfMemoryException();
            }
            //look at bitmap.Palette.Entries. If none, two colors
            //used, black and white (1 bit per pixel). If some, could
            //be 4, 8, 16, 24.
            //This actually looks at the Bitmap.PixelFormat property
            //but would need to translate format to bpp.
            returnValue->biBitCount = (ushort)System.Drawing.Image.GetPixelFormatSize(bitmap.PixelFormat);
            returnValue->biXPelsPerMeter = 0;//these two are unused anyway
            returnValue->biYPelsPerMeter = 0;
            returnValue->biClrImportant = 0;
            returnValue->biHeight = bitmap.Height;
            returnValue->biPlanes = 1;
            returnValue->biSize = (uint)sizeof(tagBITMAPINFOHEADER);
            returnValue->biSizeImage = (uint)((((bitmap.Width * (int)returnValue->biBitCount + 31) & ~31) >> 3) * bitmap.Height);
            returnValue->biWidth = bitmap.Width;
            returnValue->biClrUsed = 0;//unused for DIBs, used for DDBs (both 0 cases recompute from Palette.Entries.Length)
            returnValue->biCompression = 0;//BI_RGB

            data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);
            *pData = (byte*)malloc((uint)(data.Stride * data.Height));
            if (*pData == null)
            {
                throw new OutOfMemoryException();
            }
            end = data.Height;
            oneLineSize=data.Stride;
            i=0;
            byte* p = (byte*)data.Scan0.ToPointer();
            while (i<end) {
                    // Rows are flipped to bottom-up order in the same way as in the resource
                    // loader.
                    memcpy(*pData + (i * oneLineSize), p + ((end - i - 1) * oneLineSize), (uint)oneLineSize);
                    i++;
            }

            bitmap.UnlockBits(data);
            tempHeader = returnValue;
        }
        catch (Exception)
        {
            // Freeing both buffers here means the caller gets either two valid allocations or
            // none.
            if (returnValue != null)
            {
                free(returnValue);
            }
            if (*pData != null)
            {
                free(*pData);
            }
            return null;
        }
        finally
        {
            if (bitmap != null)
            {
                bitmap.Dispose();
            }
        }
        return tempHeader;
    }
    /// <summary>
    /// Returns a GCHandle pointer to a new sample finder, or null when the finder cannot be created
    /// for the given examples directory. The pointer is released through
    /// SFOBInternal_ReleaseGCHandlePointer.
    /// </summary>
    unsafe internal static void* CreateInstrSampleFinder(sbyte* examplesInstallDir, int debugLevel)
    {
        Agilent.Vee.InstrumentSampleFinder.InstrSampleFinder instrSampleFinder = null;
        void* retVal;
        string examplesInstallDirStr = null;

        instrSampleFinder = null;

        examplesInstallDirStr = new string(examplesInstallDir);

        instrSampleFinder = Agilent.Vee.InstrumentSampleFinder.InstrSampleFinder.TryCreateInstrSampleFinder(examplesInstallDirStr, debugLevel);

        if (instrSampleFinder != null)
            retVal = ((IntPtr)GCHandle.Alloc(instrSampleFinder)).ToPointer();
        else
            retVal = null;
        
        return retVal;
    }
    unsafe internal static void* InstrSampleFinderXmlFileInfoForIdn(void* instrSampleFinder, sbyte* idnCharPtr, HWND__* windowHandle)
    {
        Agilent.Vee.InstrumentSampleFinder.InstrSampleXmlInfo instrSampleXmlInfo = null;
        void* instrSampleXmlInfoVoidPtr;
        Agilent.Vee.InstrumentSampleFinder.InstrSampleFinder instrSampleFinderManaged;
        object instrSampleFinderObj = null;
        instrSampleFinderManaged = null;
        Exception exceptionObj;
        string idn = null;
        string exceptionMessage = null;
        exceptionObj = null;
        // A null finder pointer returns null instead of throwing, which differs from
        // LoadInstrumentSample.
        if (instrSampleFinder == null)
        {
            return null;
        }
        instrSampleXmlInfo = null;

        instrSampleFinderObj = GCHandle.FromIntPtr(new IntPtr(instrSampleFinder)).Target;

        if (instrSampleFinderObj != null)
        {
            try
            {
                // Any exception from the cast or from the lookup is caught, so a failed lookup
                // looks the same to the caller as a lookup that found nothing: a null result.
                instrSampleFinderManaged = (Agilent.Vee.InstrumentSampleFinder.InstrSampleFinder)instrSampleFinderObj;
                if (instrSampleFinderManaged != null)
                {
                    idn = new string(idnCharPtr);
                    instrSampleXmlInfo = instrSampleFinderManaged.InstrSampleFinderXmlFileInfoForIdn(idn);
                }
            }
            catch (Exception e)
            {
                exceptionObj = e;
                exceptionMessage = exceptionObj.Message;
            }
        }

        // Only a found result is wrapped in a handle, so a non-null return always has a live
        // target and must be released by the caller.
        if (instrSampleXmlInfo != null)
            instrSampleXmlInfoVoidPtr = ((IntPtr)GCHandle.Alloc(instrSampleXmlInfo)).ToPointer();
        else
            instrSampleXmlInfoVoidPtr = null;

        return instrSampleXmlInfoVoidPtr;
    }
    /// <summary>
    /// Loads the sample described by an info handle from InstrSampleFinderXmlFileInfoForIdn. A null
    /// handle throws, and a handle whose target is null does nothing.
    /// </summary>
    unsafe internal static void LoadInstrumentSample(void* instrSampleXmlInfo, sbyte* pszSingleVeeioFullFileName, sbyte* pszExamplesInstallDir, sbyte* pszVeeProgramsDir)
    {
        Agilent.Vee.InstrumentSampleFinder.InstrSampleXmlInfo instrSampleFinderManaged;
        object instrSampleXmlInfoObj = null;
        instrSampleFinderManaged = null;
        Exception exceptionObj;
        string singleVeeioFullFileName, examplesInstallDir, veeProgramsDir;
        singleVeeioFullFileName = null;
        examplesInstallDir = null;
        veeProgramsDir = null;
        string exceptionMessage = null;
        exceptionObj = null;
        if (instrSampleXmlInfo == null)
        {
            throw new ArgumentNullException("instrSampleXmlInfo");
        }

        instrSampleXmlInfoObj = GCHandle.FromIntPtr(new IntPtr(instrSampleXmlInfo)).Target;

        if (instrSampleXmlInfoObj != null)
        {
            instrSampleFinderManaged = (Agilent.Vee.InstrumentSampleFinder.InstrSampleXmlInfo)instrSampleXmlInfoObj;
            if (instrSampleFinderManaged != null)
            {
                singleVeeioFullFileName = new string(pszSingleVeeioFullFileName);
                examplesInstallDir = new string(pszExamplesInstallDir);
                veeProgramsDir = new string(pszVeeProgramsDir);
                try
                {
                    // Errors during loading are not passed up to the native caller; their message
                    // is shown to the user through reportCaution, and the function returns
                    // normally.
                    Agilent.Vee.InstrumentSampleFinder.InstrSampleFinder.LoadInstrumentSample(instrSampleFinderManaged, singleVeeioFullFileName, examplesInstallDir, veeProgramsDir);
                }
                catch (Exception e)
                {
                    exceptionObj = e;
                    exceptionMessage = exceptionObj.Message;
                    Agilent.Vee.VeerunInterop.VeerunNativeMethods.reportCaution(exceptionMessage);
                }
            }
        }

    }
    #endregion fobApi
}
