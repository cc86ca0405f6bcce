/*
 * Wraps an interface implementation in a DispatchProxy that logs calls made through it. Create
 * builds the proxy, then stores the target, two logging callbacks, a level, an optional serializer
 * and the scheduler for logging continuations. Every call passes through Invoke, which either
 * forwards straight to the target or, depending on the proxy level and the method's LogLevel and
 * LogEvent attributes, logs the arguments before the call and the result or exception after it.
 * For methods that return a Task, the after-log runs as a continuation once the task completes.
 * GetStringValue turns arguments and results into text.
 */
using System;
using System.CodeDom;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using SYVIRO.Calculate.Enums;
using SYVIRO.Calculate.Logger;
using SYVIRO.Calculate.Logger.Attributes;

namespace SYVIRO.Calculate
{
    public class LoggingAdvice<T> : DispatchProxy
    {
        private T _decorated;
        private Action<IStepCalculation> _logInfo;
        private Action<IStepCalculation> _logError;
        private Func<object, string> _serializeFunction;
        /// <summary>
        /// Scheduler for the continuations that log task outcomes; SetParameters sets it once.
        /// </summary>
        private TaskScheduler _loggingScheduler;

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            if (targetMethod == null)
                throw new ArgumentException(nameof(targetMethod));
            // The levels None and OnlyAPI bypass all logging. Reflection wraps target exceptions
            // in TargetInvocationException, so the inner exception is rethrown through
            // ExceptionDispatchInfo to keep its original stack trace. The throw after it is never
            // reached, because Throw always throws.
            if (_level == ELogLevel.None || _level == ELogLevel.OnlyAPI)
            {
                try
                {
                    return targetMethod.Invoke(_decorated, args);
                }
                catch (Exception ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException ?? ex).Throw();
                    throw;
                }
            }
            // A method without a LogLevel attribute counts as All. A method whose level compares
            // below the proxy's level is invoked without any logging.
            ELogLevel eLogLevel = ELogLevel.All;
            var logLvlType = targetMethod.GetCustomAttribute<LogLevelAttribute>();
            if (logLvlType != null)
                eLogLevel = logLvlType.Level;
            if (eLogLevel < _level)
                return targetMethod.Invoke(_decorated, args);
               
            // Without a LogEvent attribute, every event kind is logged; each kind is tested below
            // as a bit flag.
            EEventLogging eventLogging = EEventLogging.All;
            var eventLogType = targetMethod.GetCustomAttribute<LogEventAttribute>();
            if (eventLogType != null)
                eventLogging = eventLogType.Events;
            try
            {
                if ((eventLogging & EEventLogging.Before) != 0)
                {
                    // If logging the arguments fails, that failure is itself logged and the call
                    // still goes ahead.
                    try
                    {
                        LogBefore(targetMethod, args);
                    }
                    catch (Exception ex)
                    {
                        LogException(ex);
                    }
                }

                var result = targetMethod.Invoke(_decorated, args);
                // A Task result is returned to the caller at once; its logging waits for the task
                // to complete.
                var task = result as Task;
                

                if(task != null)
                {
                    // Runs on _loggingScheduler. A faulted task logs the first inner exception of
                    // its AggregateException; otherwise the result is logged.
                    task.ContinueWith(completedTask =>
                    {

                        if (completedTask.Exception != null)
                        {
                            if ((eventLogging & EEventLogging.Exception) != 0)
                                LogException(completedTask.Exception.InnerException ?? completedTask.Exception, targetMethod);
                        }
                        else
                        {
                            object actualResult = null;
                            // A plain Task has no result, so actualResult stays null. For Task<T>,
                            // Result is read by reflection because T is not known at this point.
                            if (completedTask.GetType().GetTypeInfo().IsGenericType && completedTask.GetType().GetGenericTypeDefinition() == typeof(Task<>))
                            {
                                var resultProperty = completedTask.GetType().GetTypeInfo().GetProperties().FirstOrDefault(p => p.Name == nameof(Task<int>.Result));
                                if (resultProperty != null)
                                    actualResult = resultProperty.GetValue(completedTask);
                            }

                            if ((eventLogging & EEventLogging.After) != 0)
                                LogAfter(targetMethod, args, actualResult);
                        }
                    }, _loggingScheduler);
                }
                else
                {
                    // For a result that is not a task, a failure inside LogAfter is logged as an
                    // exception, but the result is still returned.
                    try
                    {
                        if ((eventLogging & EEventLogging.After) != 0)
                            LogAfter(targetMethod, args, result);
                    }
                    catch (Exception ex)
                    {
                        if ((eventLogging & EEventLogging.Exception) != 0)
                            LogException(ex);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // Only a TargetInvocationException, which wraps what the target threw, is logged
                // and rethrown as its inner exception; any other exception reaching this handler
                // falls through to the ArgumentException below.
                if (ex is TargetInvocationException)
                {
                    if((eventLogging & EEventLogging.Exception) != 0)
                        LogException(ex.InnerException ?? ex, targetMethod);

                    throw ex.InnerException ?? ex;
                }
            }
            throw new ArgumentException(nameof(targetMethod));
        }

        /// <summary>
        /// DispatchProxy.Create needs T to be an interface. The proxy is configured through
        /// SetParameters before it is returned, so no call can run on a proxy whose fields are
        /// unset.
        /// </summary>
        public static T Create(T decorated, Action<IStepCalculation> logInfo, Action<IStepCalculation> logError, ELogLevel lvl = ELogLevel.All, Func<object, string> serializeFunction = null, TaskScheduler loggingScheduler = null)
        {
            object proxy = Create<T, LoggingAdvice<T>>();
            ((LoggingAdvice<T>)proxy).SetParameters(decorated, logInfo, logError, serializeFunction, loggingScheduler, lvl);

            return (T)proxy;
        }

        private void SetParameters(T decorated, Action<IStepCalculation> logInfo, Action<IStepCalculation> logError, Func<object, string> serializeFunction, TaskScheduler loggingScheduler, ELogLevel lvl = ELogLevel.All)
        {
            // Only decorated must be non-null; a null logging callback is simply skipped through
            // ?.Invoke.
            if (decorated == null)
                throw new ArgumentNullException(nameof(decorated));

            _decorated = decorated;
            _logInfo = logInfo;
            _logError = logError;
            _level = lvl;
            _serializeFunction = serializeFunction;
            // A plain SynchronizationContext is installed only while
            // FromCurrentSynchronizationContext runs. This way the default scheduler posts logging
            // continuations to the thread pool instead of the caller's context, and the call does
            // not throw when the caller has no context. The caller's context is restored right
            // after.
            var callerContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            _loggingScheduler = loggingScheduler ?? TaskScheduler.FromCurrentSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(callerContext);
        }

        /// <summary>
        /// Primitives, enums and strings use ToString. Other objects go to the custom serializer if
        /// one was given, and to indented Json.NET with reference loops ignored if it was not given
        /// or returned null. If serialization throws, ToString is the fallback.
        /// </summary>
        private string GetStringValue(object obj)
        {
            if (obj == null)
                return "null";
            if (obj.GetType().GetTypeInfo().IsPrimitive || obj.GetType().GetTypeInfo().IsEnum || obj is string)
            {
                return obj.ToString();
            }
            try
            {
                return _serializeFunction?.Invoke(obj) ?? Newtonsoft.Json.JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings { ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore });
            }
            catch
            {
                return obj.ToString();
            }
        }

        /// <summary>
        /// Any error while building or sending the error entry, including one thrown by the
        /// _logError callback, is swallowed, so logging does not replace the exception being
        /// reported. Times are recorded in UTC.
        /// </summary>
        private void LogException(Exception exception, MethodInfo methodInfo = null)
        {
            try
            {
                IStepCalculation logData = new Logger.Models.StepLog
                {
                    Type = ETypeLog.Error,
                    ClassName = _decorated.GetType().FullName,
                    Method = methodInfo?.Name,
                    Message = exception.GetDescription(),
                    CalculationTime = System.DateTime.Now.ToUniversalTime(),
                };
                _logError?.Invoke(logData);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pairs each declared parameter with args by position and writes one name:value line each.
        /// For task-returning methods this runs only after completion, so reference arguments are
        /// serialized in their state at that time.
        /// </summary>
        private void LogAfter(MethodInfo methodInfo, object[] args, object result)
        {
            
            IStepCalculation logData = new Logger.Models.StepLog
            {
                Type = ETypeLog.After,
                ClassName = _decorated.GetType().FullName,
                Method = methodInfo?.Name,
                CalculationTime = System.DateTime.Now.ToUniversalTime(),
                Message = $"Результат: {GetStringValue(result)}"
            }; 
            StringBuilder inputParamsBuilder = new StringBuilder();
            var parameters = methodInfo.GetParameters();
            if (parameters.Any())
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    var parameter = parameters[i];
                    var arg = args[i];
                    inputParamsBuilder.AppendLine(parameter.Name + ":" + GetStringValue(arg));
                }
            }
            logData.Parametrs = inputParamsBuilder.ToString();

            _logInfo?.Invoke(logData);
        }

        /// <summary>
        /// Builds the same parameter text as LogAfter but with no message; it is written before the
        /// target runs.
        /// </summary>
        private void LogBefore(MethodInfo methodInfo, object[] args)
        {
            IStepCalculation logData = new Logger.Models.StepLog
            {
                Type = ETypeLog.Before,
                ClassName = _decorated.GetType().FullName,
                Method = methodInfo?.Name,
                CalculationTime = System.DateTime.Now.ToUniversalTime(),
            };

            StringBuilder inputParamsBuilder = new StringBuilder(); 
            var parameters = methodInfo.GetParameters();
            if (parameters.Any())
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    var parameter = parameters[i];
                    var arg = args[i];
                    inputParamsBuilder.AppendLine(parameter.Name + ":" + GetStringValue(arg));
                }
            }
            logData.Parametrs = inputParamsBuilder.ToString();

            _logInfo?.Invoke(logData);
        }

        /// <summary>
        /// Defaults to All, but SetParameters overwrites it with the level passed to Create.
        /// </summary>
        private ELogLevel _level = ELogLevel.All;
    }
}
