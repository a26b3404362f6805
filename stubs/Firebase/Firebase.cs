// Stand-in for the Firebase SDK's app setup and Analytics (namespaces Firebase,
// Firebase.Extensions, Firebase.Analytics). The dependency check passes, answering on the main
// thread at the start of the next frame as the SDK's check does some time after it is asked;
// Analytics keeps every event and user property it was given, in order, for a run or test to
// read. Written from the game's calls only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }

    public static class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            var check = new TaskCompletionSource<DependencyStatus>();
            Host.Post(() => check.SetResult(DependencyStatus.Available));
            return check.Task;
        }
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(t => Host.Post(() => continuation(t)), TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string name, string value)
        {
            Text = name + "=" + value;
        }

        public Parameter(string name, long value) : this(name, value.ToString())
        {
        }

        internal string Text { get; }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>
        /// What was logged, in order: "event name=value ..." or "property name=value".
        /// </summary>
        public static readonly List<string> Logged = new List<string>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Logged.Add(string.Join(" ", new[] { name }.Concat(parameters.Select(p => p.Text))));
        }

        public static void SetUserProperty(string name, string property)
        {
            Logged.Add("property " + name + "=" + property);
        }
    }
}
