/*
 * Runs a script's activities one after another on the thread pool, resolving each step by name to
 * a public static method of Activities. Execute registers the workflow in the shared All table and
 * queues ExecuteNext. Each pass stores the previous step's result under that step's Result name,
 * binds the next method's parameters and invokes it. It then queues itself again, unless the
 * method took a callback that will resume it later. Completion or failure sets Completed, signals
 * Wait, queues the Next callback and removes the workflow from All.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using ASMS2.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

namespace Sydevan.Asms2.Workflows
{
    public class Workflow
    {
        public string Current { get; private set; }

        public Dictionary<string, object> Args { get; private set; }

        public Script Script { get; private set; }

        public Exception Exception { get; private set; }

        public TimeSpan Elapsed => stopwatch.Elapsed;

        public TimeSpan CurrentElapsed => currentStopwatch.Elapsed;

        private Stopwatch stopwatch = Stopwatch.StartNew();

        private Stopwatch currentStopwatch = Stopwatch.StartNew();

        public static Workflow Execute(Script script, WaitCallback next, Dictionary<string, object> args, int currentStartCount, Workflow owner)
        {
            var workflow = new Workflow
            {
                Current = "Starting",
                Owner = owner,
                Script = script,
                CurrentStartCount = currentStartCount,
                Next = next,
                Args = args ?? new Dictionary<string, object>()
            };
            // Registers the workflow in All, keyed by itself, so Script.Running can find it until
            // it completes or fails.
            All.GetOrAdd(workflow, workflow);

            // starts executing the first activity
            ThreadPool.QueueUserWorkItem(workflow.ExecuteNext);
            return workflow;
        }

        private ManualResetEventSlim Event { get; } = new ManualResetEventSlim(false);

        public bool Completed { get; private set; }

        public int CurrentIndex { get; private set; }

        [JsonIgnore]
        public WaitCallback Next { get; private set; }

        public int CurrentStartCount { get; set; }

        public Activity CurrentActivity { get; private set; }

        [JsonIgnore]
        public Workflow Owner { get; private set; }

        /// <summary>
        /// Blocks until completion, then rethrows any stored failure, already wrapped with the
        /// script name or activity name.
        /// </summary>
        public void Wait()
        {
            if (!Completed)
                Event.Wait();

            if (Exception != null)
                throw Exception;
        }
        private void ExecuteNext(object state)
        {
            // Successive steps run on different pool threads one at a time; the barriers here and
            // at the end make the previous thread's writes visible.
            Thread.MemoryBarrier();

            try
            {
                // Reading Activities forces the lazy JSON parse, so a script that fails to parse,
                // or has a null list, ends the workflow here before any step runs.
                var test = Script.Activities.ToString();
            }
            catch (Exception ex)
            {
                currentStopwatch.Reset();
                stopwatch.Stop();

                Completed = true;
                Exception = new Exception("Error parsing activities for " + Script.Name, ex);
                Event.Set();
                if (Next != null)
                    ThreadPool.QueueUserWorkItem(Next);
                Logger.Error(ex);
                All.TryRemove(this, out Workflow _);
                Thread.MemoryBarrier();
                return;
            }

            // Steps run while not completed and the index is in range; once past the last step,
            // the else branch finishes normally.
            if (!Completed && CurrentIndex < Script.Activities.Count)
            {
                currentStopwatch.Restart();

                // state is the previous step's return value or the value its callback was queued
                // with; for example, a Prompt step with Result "name" leaves the answer in
                // Args["name"].
                if (CurrentActivity != null && !string.IsNullOrWhiteSpace(CurrentActivity.Result))
                    Args[CurrentActivity.Result] = state;
                
                CurrentActivity = Script.Activities[CurrentIndex];

                try
                {
                    // Activity names match public static methods case-insensitively; an unknown
                    // name fails the workflow.
                    var method = typeof(Activities).GetMethod(CurrentActivity.Action, BindingFlags.Static | BindingFlags.Public | BindingFlags.IgnoreCase);
                    if (method == null)
                        throw new Exception(CurrentActivity.Action + " activity not found");

                    var paramInfos = method.GetParameters();
                    var paramValues = new object[paramInfos.Length];

                    bool waitForEvent = false;

                    List<object> paramLog = new List<object>();

                    // A parameter named context receives Args, a WaitCallback receives ExecuteNext
                    // and marks the step as asynchronous, and a Workflow receives this; a matching
                    // activity argument can still overwrite any non-Script parameter.
                    for (int i = 0; i < paramInfos.Length; i++)
                    {
                        if (paramInfos[i].Name == "context")
                            paramValues[i] = Args;
                        else if (paramInfos[i].ParameterType == typeof(WaitCallback))
                        {
                            paramValues[i] = new WaitCallback(ExecuteNext);
                            waitForEvent = true;
                        }
                        else if (paramInfos[i].ParameterType == typeof(Workflow))
                            paramValues[i] = this;

                        // A Script argument, such as an If branch, is nested JSON, so it is
                        // serialized again and wrapped as a new Script.
                        if (paramInfos[i].ParameterType == typeof(Script))
                        {
                            if (CurrentActivity.Args.ContainsKey(paramInfos[i].Name))
                            {
                                var script = Script.Parse(JsonConvert.SerializeObject(CurrentActivity.Args[paramInfos[i].Name]));
                                paramValues[i] = script;
                            }
                        }
                        else if (CurrentActivity.Args.ContainsKey(paramInfos[i].Name))
                        {
                            var value = CurrentActivity.Args[paramInfos[i].Name];
                            if (value is string)
                            {
                                // A string starting with @ is evaluated whole and can yield any
                                // type; otherwise each {expr} is replaced by its evaluated text,
                                // so "out_{n}.txt" gives out_3.txt if n evaluates to 3.
                                if (((string)value).StartsWith("@"))
                                    value = Context.Evaluator(((string)value).Substring(1), Args);
                                else
                                    value = Regex.Replace((string)value, @"[{][^}]+[}]", m => Convert.ToString(Context.Evaluator(m.Value.Trim('{', '}'), Args)));
                            }

                            // The value is converted to the parameter type and logged for the
                            // Current description.
                            paramValues[i] = DataTypes.Parse(paramInfos[i].ParameterType, value);
                            paramLog.Add(paramValues[i]);
                        }

                    }

                    // Current shows the method name with its logged argument values, the JSON
                    // array brackets trimmed.
                    Current = method.Name + "(" + JsonConvert.SerializeObject(paramLog).Trim('[', ']') + ")";
                    object result = null;
                    // The index advances before invocation, so the resumed ExecuteNext runs the
                    // following step; if the method itself throws, the error is logged and the
                    // workflow continues with a null result, even for a callback step.
                    try
                    {
                        CurrentIndex++;
                        result = method.Invoke(null, paramValues);
                    }
                    catch (Exception ape)
                    {
                        Logger.Error(ape);
                        waitForEvent = false;
                    }

                    if (!waitForEvent)
                        ThreadPool.QueueUserWorkItem(ExecuteNext, result);
                }
                catch (Exception ex)
                {
                    // Failures before invocation, such as an unknown activity or a failed
                    // conversion, end the workflow and keep the exception for Wait.
                    currentStopwatch.Reset();
                    stopwatch.Stop();

                    Completed = true;
                    Exception = new Exception("Error executing " + CurrentActivity.Action, ex);
                    Event.Set();
                    if (Next != null)
                        ThreadPool.QueueUserWorkItem(Next);

                    Logger.Error(ex);
                    All.TryRemove(this, out var _);
                }
            }
            else
            {
                // Normal end: stops the clocks, marks completion, wakes Wait, resumes any parent
                // through Next and leaves All.
                currentStopwatch.Reset();
                stopwatch.Stop();

                Completed = true;
                Event.Set();
                if (Next != null)
                    ThreadPool.QueueUserWorkItem(Next);
                All.TryRemove(this, out var _);
            }
            Thread.MemoryBarrier();
        }

        /// <summary>
        /// Shared registry of live workflows used as a concurrent set, with each value equal to its
        /// key.
        /// </summary>
        public static ConcurrentDictionary<Workflow, Workflow> All = new ConcurrentDictionary<Workflow, Workflow>();
    }
}
