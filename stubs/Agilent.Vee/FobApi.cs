// Stand-in for VEE's function and object browser service (Agilent.Vee.Ide.FobApi): its category tree, function list and messages.
using System;
using System.Collections.Generic;
using Agilent.Vee.Services;

namespace Agilent.Vee.Ide.FobApi
{
    public enum ModifyCategoryTreeTypes
    {
        Add,
        Delete,
        Rename
    }

    public interface ICategoryNode
    {
    }

    public class CategoryNode : ICategoryNode
    {
        public CategoryNode(string name, string key, string imageKey, bool shouldHaveGrandson)
        {
            Name = name;
            Key = key;
            ImageKey = imageKey;
            ShouldHaveGrandson = shouldHaveGrandson;
        }
        public string Name { get; }
        public string Key { get; }
        public string ImageKey { get; }
        public bool ShouldHaveGrandson { get; }
        public List<CategoryNode> Children { get; } = new List<CategoryNode>();
    }

    public interface IFOBInternal
    {
        void AddRootToCategory(string name, string key, string imageKey, bool shouldHaveGrandson);
        ICategoryNode GetRootInCategoryByName(string name);
        ICategoryNode GetRootInCategoryByKey(string key);
        ICategoryNode GetChildInCategoryByKey(ICategoryNode parent, string key);
        void AddChildToCategory(ICategoryNode parent, string name, string key, string imageKey, bool shouldHaveGrandson);
        void DeleteChildNode(ICategoryNode parent, string key);
        void BeginModifyCategoryTree(ModifyCategoryTreeTypes type);
        void EndModifyCategoryTree(ICategoryNode node);
        void AddToFunctionList(string key, string name, string imageKey, string newImageKey);
        void BeginAddAllToFunctionList();
        void EndAddAllToFunctionList();
        void BeginModifyFunctionList();
        void EndAddToFunctionList(string categoryKey);
        void EndRemoveInFunctionList(string categoryKey);
        void EndRenameInFunctionList(string categoryKey);
        void EndUpdateDescription(string functionName, string description);
        void SetStatusOfButtons(ushort controlWord);
        void SetTitle(string title);
        bool IsActivated();
        bool IsFirstTime();
        void RefreshFob();
        void RaiseContextMenuEvent();
        bool RaiseContextMenuIsClicked();
        bool ShowEventHandlerMessageEvent();
        void ShowAlreadyExistsMessageEvent(string name);
    }

    // The host sets Activated and FirstTime. Batches (Begin.../End...), tree modifications and RefreshFob are logged in Calls;
    // BeginAddAllToFunctionList empties the function list. The answering events let a subscriber set the call's Answer (a bool).
    public class FunctionObjectBrowser : CallRecorder, IFOBInternal
    {
        public List<CategoryNode> Roots { get; } = new List<CategoryNode>();
        public List<(string Key, string Name, string ImageKey, string NewImageKey)> FunctionList { get; } = new List<(string Key, string Name, string ImageKey, string NewImageKey)>();
        public Dictionary<string, string> Descriptions { get; } = new Dictionary<string, string>();
        public ushort ButtonsStatus { get; private set; }
        public string Title { get; private set; }
        public bool Activated { get; set; }
        public bool FirstTime { get; set; }
        public event EventHandler<ServiceCall> ContextMenu, AlreadyExistsMessage;
        // Answer false (not clicked) unless a subscriber sets it.
        public event EventHandler<ServiceCall> ContextMenuIsClicked;
        // Answer true (the message box's OK) unless a subscriber sets it.
        public event EventHandler<ServiceCall> EventHandlerMessage;
        public void AddRootToCategory(string name, string key, string imageKey, bool shouldHaveGrandson) => Roots.Add(new CategoryNode(name, key, imageKey, shouldHaveGrandson));
        public ICategoryNode GetRootInCategoryByName(string name) => Roots.Find(n => n.Name == name);
        public ICategoryNode GetRootInCategoryByKey(string key) => Roots.Find(n => n.Key == key);
        public ICategoryNode GetChildInCategoryByKey(ICategoryNode parent, string key) => ((CategoryNode)parent).Children.Find(n => n.Key == key);
        public void AddChildToCategory(ICategoryNode parent, string name, string key, string imageKey, bool shouldHaveGrandson) => ((CategoryNode)parent).Children.Add(new CategoryNode(name, key, imageKey, shouldHaveGrandson));
        public void DeleteChildNode(ICategoryNode parent, string key) => ((CategoryNode)parent).Children.RemoveAll(n => n.Key == key);
        public void BeginModifyCategoryTree(ModifyCategoryTreeTypes type) => Record(null, new object[] { type });
        public void EndModifyCategoryTree(ICategoryNode node) => Record(null, new object[] { node });
        public void AddToFunctionList(string key, string name, string imageKey, string newImageKey) => FunctionList.Add((key, name, imageKey, newImageKey));
        public void BeginAddAllToFunctionList()
        {
            FunctionList.Clear();
            Record(null);
        }
        public void EndAddAllToFunctionList() => Record(null);
        public void BeginModifyFunctionList() => Record(null);
        public void EndAddToFunctionList(string categoryKey) => Record(null, new object[] { categoryKey });
        public void EndRemoveInFunctionList(string categoryKey) => Record(null, new object[] { categoryKey });
        public void EndRenameInFunctionList(string categoryKey) => Record(null, new object[] { categoryKey });
        public void EndUpdateDescription(string functionName, string description) => Descriptions[functionName] = description;
        public void SetStatusOfButtons(ushort controlWord) => ButtonsStatus = controlWord;
        public void SetTitle(string title) => Title = title;
        public bool IsActivated() => Activated;
        public bool IsFirstTime() => FirstTime;
        public void RefreshFob() => Record(null);
        public void RaiseContextMenuEvent() => Record(ContextMenu);
        public bool RaiseContextMenuIsClicked() => (bool)Record(ContextMenuIsClicked, null, false).Answer;
        public bool ShowEventHandlerMessageEvent() => (bool)Record(EventHandlerMessage, null, true).Answer;
        public void ShowAlreadyExistsMessageEvent(string name) => Record(AlreadyExistsMessage, new object[] { name });
    }
}
