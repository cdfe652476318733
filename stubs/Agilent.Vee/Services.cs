// Stand-in for VEE's service registry and user settings contract, plus the call log the service stand-ins share.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Agilent.Vee.Services
{
    // Services by id type (typeof(SStatusBar)...); the host registers them, GetService answers null for an id not registered.
    public class ServiceManager
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        public static ServiceManager Instance { get; } = new ServiceManager();
        public object GetService(Type serviceId)
        {
            lock (services)
            {
                return services.TryGetValue(serviceId, out object service) ? service : null;
            }
        }
        public void AddService(Type serviceId, object service)
        {
            lock (services)
            {
                services[serviceId] = service;
            }
        }
    }

    public enum UserSettingSection
    {
        General,
        Preferences
    }

    public interface IUserSettings
    {
        T Read<T>(UserSettingSection section, string name);
        T Read<T>(UserSettingSection section, string name, T defaultValue);
        void Write<T>(UserSettingSection section, string name, T value);
        bool SettingExists(UserSettingSection section, string name);
    }

    // One recorded call: the method's name, its arguments and, where the method answers, the answer (a subscriber may change it).
    public class ServiceCall : EventArgs
    {
        public ServiceCall(string name, object[] args, object answer)
        {
            Name = name;
            Args = args;
            Answer = answer;
        }
        public string Name { get; }
        public object[] Args { get; }
        public object Answer { get; set; }
    }

    // Base of the stand-ins whose calls only notify: each call is logged in Calls and raises its event, if any.
    public abstract class CallRecorder
    {
        private static readonly int[][] MessageBoxResults = { new[] { 1 }, new[] { 1, 2 }, new[] { 3, 4, 5 }, new[] { 6, 7, 2 }, new[] { 6, 7 }, new[] { 4, 2 } };
        public List<ServiceCall> Calls { get; } = new List<ServiceCall>();
        public int CountOf(string name)
        {
            lock (Calls)
            {
                return Calls.Count(c => c.Name == name);
            }
        }
        protected ServiceCall Record(EventHandler<ServiceCall> handler, object[] args = null, object answer = null, [CallerMemberName] string name = null)
        {
            ServiceCall call = new ServiceCall(name, args ?? new object[0], answer);
            lock (Calls)
            {
                Calls.Add(call);
            }
            handler?.Invoke(this, call);
            return call;
        }
        // Adds an item to a list of the stand-in's state or removes it, then records the call and raises its event.
        protected void Change<T>(List<T> list, T item, bool add, EventHandler<ServiceCall> handler, [CallerMemberName] string name = null)
        {
            if (add)
            {
                list.Add(item);
            }
            else
            {
                list.Remove(item);
            }
            Record(handler, new object[] { item }, null, name);
        }
        // A message box answers the DialogResult of its default button (0, 0x100, 0x200: 1st, 2nd, 3rd) among its
        // MessageBoxButtons (OK = 0 .. RetryCancel = 5), unless a subscriber sets another answer.
        protected int ShowMessage(EventHandler<ServiceCall> handler, string message, string title, int buttons, int icon, int defaultButton, [CallerMemberName] string name = null)
        {
            int[] results = buttons >= 0 && buttons < MessageBoxResults.Length ? MessageBoxResults[buttons] : MessageBoxResults[0];
            int answer = results[Math.Min((defaultButton >> 8) & 0xF, results.Length - 1)];
            return (int)Record(handler, new object[] { message, title, buttons, icon, defaultButton }, answer, name).Answer;
        }
    }
}
