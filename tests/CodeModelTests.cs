/*
 * Tests the SCodeModel_ entry points of Module1 against fake code-model objects registered under
 * fixed pointers. The constructor registers a context, an N-port object and a user-function
 * library in a CodeModel, makes that model the startup project's code model, and publishes the
 * application as the SApplication service. Each test then calls entry points with those pointers
 * and with names made by Native, and checks the objects' collections and recorded Calls. Passing
 * null as the last argument reaches the startup project's model. The last two tests show that
 * other project pointers, unknown pointers, null arguments and a broken application chain record
 * nothing.
 */
using System;
using System.Linq;
using Agilent.Vee.Ide.Services;
using Agilent.Vee.ObjectModel;
using Agilent.Vee.Services;
using Xunit;
using static Module1;

public unsafe class CodeModelTests : IDisposable
{
    /// <summary>
    /// Supplies the unmanaged sbyte* names that the tests pass to the entry points; xUnit calls
    /// Dispose after each test, which disposes it.
    /// </summary>
    readonly Native n = new Native();
    public void Dispose() => n.Dispose();

    // VEE's native pointers: the host registers its objects under them in the startup project's code model.
    static readonly void* ContextPtr = (void*)0x10, NPortPtr = (void*)0x20, LibraryPtr = (void*)0x30, UserFunctionPtr = (void*)0x40;
    readonly Context context = new Context();
    readonly VeeObject nport = new VeeObject();
    readonly UserFunctionLibrary library = new UserFunctionLibrary();
    readonly CodeModel model = new CodeModel();
    readonly IdeApplication app;

    public CodeModelTests()
    {
        // Entry points look objects up by these pointers. 0x99 is never registered, so calls that
        // use it find nothing. UserFunctionPtr is also never registered and serves only as a value
        // stored in UserFunctions lists.
        model.Register((IntPtr)ContextPtr, context);
        model.Register((IntPtr)NPortPtr, nport);
        model.Register((IntPtr)LibraryPtr, library);
        // Entry points reach the model through SApplication, Solution, StartupProject and
        // CodeModel; NullOrUnknownPointersAndNoApplication breaks this chain at two of those
        // links.
        app = new IdeApplication { Solution = new Solution { StartupProject = new Project { CodeModel = model } } };
        ServiceManager.Instance.AddService(typeof(SApplication), app);
    }

    /// <summary>
    /// The local user-function library is not registered by pointer; it is read from the model
    /// itself.
    /// </summary>
    UserFunctionLibrary Local => (UserFunctionLibrary)model.LocalUserFunctionLibrary;

    [Fact]
    public void ContextsAndVeeObjects()
    {
        // Adding an object to a context stores its pointer in that context's NPortDevices.
        SCodeModel_OnVeeObjectAddedToContext(NPortPtr, ContextPtr, null);
        Assert.Equal((IntPtr)NPortPtr, context.NPortDevices.Single());
        SCodeModel_ContextVariableAdded(n.Str("x"), ContextPtr, null);
        SCodeModel_ContextVariableAdded(n.Str("y"), ContextPtr, null);
        // Deletion is by name: removing "x" out of "x" and "y" leaves only "y".
        SCodeModel_ContextVariableDeleted(n.Str("x"), ContextPtr, null);
        Assert.Equal("y", context.Variables.Single());
        SCodeModel_ContextVariableCleared(ContextPtr, null);
        Assert.Empty(context.Variables);

        // Returns 1 for a registered device pointer and 0 for an unregistered one.
        Assert.Equal(1, SCodeModel_NPortDeviceValidInSolution(NPortPtr));
        Assert.Equal(0, SCodeModel_NPortDeviceValidInSolution((void*)0x99));
        SCodeModel_NPortDeviceDescriptionChanged(NPortPtr);
        SCodeModel_NPortDevicePanelViewChanged(NPortPtr);
        SCodeModel_PrivateAttributeChangedRequest(NPortPtr);
        SCodeModel_NPortDeviceHighlightRequest(NPortPtr);
        SCodeModel_ContextTitleChanged(ContextPtr);
        // Each device request records one call on nport, in call order; the recorded names are
        // checked as they stand, including "NPortDeviceHightlight".
        Assert.Equal(new[] { "DescriptionChanged", "PanelViewChanged", "PrivateAttributeChanged", "NPortDeviceHightlight" }, nport.Calls.Select(c => c.Name));
        Assert.Equal(1, context.CountOf("OnTitleChanged"));

        SCodeModel_OnVeeObjectDeletingFromContext(NPortPtr, ContextPtr, null);
        Assert.Empty(context.NPortDevices);
    }

    [Fact]
    public void UserFunctionsLibrariesAndGlobals()
    {
        // Local user functions take no library pointer; they land in the model's local library.
        SCodeModel_LocalUserFunctionAddedToLibrary(UserFunctionPtr, null);
        Assert.Equal((IntPtr)UserFunctionPtr, Local.UserFunctions.Single());
        SCodeModel_LocalUserFunctionDeletedFromLibrary(UserFunctionPtr, null);
        Assert.Empty(Local.UserFunctions);
        SCodeModel_RefreshLocalUserFunction(n.Str("uf"), null);
        // A refresh raises an event on the model, with the user function's name as the first
        // argument.
        Assert.Equal("uf", model.Calls.Single(c => c.Name == "RaiseRefreshLocalUserFunctionEvent").Args[0]);

        // The count passed with the load, here 2, is stored in LoadedLibraries under the library
        // pointer.
        SCodeModel_LibraryLoaded(LibraryPtr, 2, null);
        Assert.Equal(2, model.LoadedLibraries[(IntPtr)LibraryPtr]);
        // Added directly so that DeleteExternalUserFunction has an entry to remove.
        library.UserFunctions.Add((IntPtr)UserFunctionPtr);
        SCodeModel_DeleteExternalUserFunction(UserFunctionPtr, LibraryPtr, null);
        Assert.Empty(library.UserFunctions);
        SCodeModel_LibraryVariableAdded(n.Str("v"), LibraryPtr, null);
        SCodeModel_LibraryVariableAdded(n.Str("w"), LibraryPtr, null);
        SCodeModel_LibraryVariableDeleted(n.Str("v"), LibraryPtr, null);
        Assert.Equal("w", library.Variables.Single());
        SCodeModel_LibraryDeleted(LibraryPtr, null);
        Assert.Empty(model.LoadedLibraries);

        SCodeModel_DeclaredGlobaleVariableAdded(n.Str("g1"), null);
        SCodeModel_UndeclaredGlobalVariableAdded(n.Str("g2"), null);
        SCodeModel_UndeclaredGlobalVariableAdded(n.Str("g3"), null);
        // Values follow insertion order: g1 was declared (true), while g2 and g3 were undeclared
        // (false).
        Assert.Equal(new[] { true, false, false }, model.GlobalVariables.Values);
        // Clearing with false removes only the undeclared entries, so of g1, g2 and g3 only g1
        // remains.
        SCodeModel_GlobalVariableCleared(false, null);
        Assert.Equal("g1", model.GlobalVariables.Keys.Single());
        SCodeModel_GlobalVariableDeleted(n.Str("g1"), null);
        Assert.Empty(model.GlobalVariables);
    }

    [Fact]
    public void ANonStartupProjectChangesNothing()
    {
        // Passed as the project argument, this pointer makes every call below record nothing,
        // which the final assertion checks.
        void* other = (void*)0x77;
        sbyte* name = n.Str("v");
        SCodeModel_OnVeeObjectAddedToContext((void*)0x21, ContextPtr, other);
        SCodeModel_OnVeeObjectDeletingFromContext(NPortPtr, ContextPtr, other);
        SCodeModel_LocalUserFunctionAddedToLibrary((void*)0x41, other);
        SCodeModel_LocalUserFunctionDeletedFromLibrary(UserFunctionPtr, other);
        SCodeModel_DeleteExternalUserFunction(UserFunctionPtr, LibraryPtr, other);
        SCodeModel_LibraryLoaded(LibraryPtr, 1, other);
        SCodeModel_LibraryDeleted(LibraryPtr, other);
        SCodeModel_DeclaredGlobaleVariableAdded(name, other);
        SCodeModel_UndeclaredGlobalVariableAdded(name, other);
        SCodeModel_GlobalVariableDeleted(name, other);
        SCodeModel_GlobalVariableCleared(true, other);
        SCodeModel_RefreshLocalUserFunction(name, other);
        SCodeModel_LibraryVariableAdded(name, LibraryPtr, other);
        SCodeModel_LibraryVariableDeleted(name, LibraryPtr, other);
        SCodeModel_ContextVariableAdded(name, ContextPtr, other);
        SCodeModel_ContextVariableDeleted(name, ContextPtr, other);
        SCodeModel_ContextVariableCleared(ContextPtr, other);
        // Joins every Calls log the calls could write to; all of them must be empty.
        Assert.Empty(model.Calls.Concat(library.Calls).Concat(Local.Calls).Concat(context.Calls));
    }

    [Fact]
    public void NullOrUnknownPointersAndNoApplication()
    {
        sbyte* name = n.Str("v");
        // Null object pointers or null names are accepted without throwing and have no effect.
        SCodeModel_LibraryLoaded(null, 1, null);
        SCodeModel_DeclaredGlobaleVariableAdded(null, null);
        SCodeModel_LibraryVariableAdded(name, null, null);
        SCodeModel_ContextVariableCleared(null, null);
        // Unregistered pointers are also ignored, both for libraries and for contexts.
        SCodeModel_LibraryVariableAdded(name, (void*)0x99, null);
        SCodeModel_DeleteExternalUserFunction(UserFunctionPtr, (void*)0x99, null);
        SCodeModel_ContextVariableAdded(name, (void*)0x99, null);
        SCodeModel_OnVeeObjectDeletingFromContext(NPortPtr, (void*)0x99, null);
        SCodeModel_NPortDeviceDescriptionChanged((void*)0x99);

        ((Solution)app.Solution).StartupProject = null;
        // With no startup project, changes are dropped and a device no longer counts as valid in
        // the solution.
        SCodeModel_ContextVariableAdded(name, ContextPtr, null);
        SCodeModel_LibraryLoaded(LibraryPtr, 1, null);
        Assert.Equal(0, SCodeModel_NPortDeviceValidInSolution(NPortPtr));
        // Removes the application service itself; the entry points still return 0 or do nothing.
        ServiceManager.Instance.AddService(typeof(SApplication), null);
        Assert.Equal(0, SCodeModel_NPortDeviceValidInSolution(NPortPtr));
        SCodeModel_OnVeeObjectAddedToContext(NPortPtr, ContextPtr, null);
        SCodeModel_NPortDeviceDescriptionChanged(NPortPtr);
        Assert.Empty(model.Calls.Concat(library.Calls).Concat(context.Calls).Concat(nport.Calls));
    }
}
