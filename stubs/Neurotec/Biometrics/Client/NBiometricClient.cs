// Stand-in for the vendor SDK's biometric client (Neurotec.Biometrics.Client.NBiometricClient):
// only the members the project calls. It keeps the settings it is given, but it has no engine
// (no detection, extraction or matching) and no devices: every operation ends with
// NBiometricStatus.InternalError, which the callers handle as a failed operation, and the task's
// Error says why. It never makes up a result.
using System;
using System.Threading;
using System.Threading.Tasks;
using Neurotec.Devices;

namespace Neurotec.Biometrics.Client
{
    public sealed class NBiometricClient : IDisposable
    {
        private const string NoEngine = "No biometric engine: the stand-in for the vendor SDK does not capture, detect, extract or match.";

        public bool UseDeviceManager { get; set; }

        public NBiometricType BiometricTypes { get; set; }

        public NIrisScanner IrisScanner { get; set; }

        public NFScanner FingerScanner { get; set; }

        public NTemplateSize FacesTemplateSize { get; set; }

        public byte FacesConfidenceThreshold { get; set; }

        public byte FacesQualityThreshold { get; set; }

        public int FacesMinimalInterOcularDistance { get; set; }

        public bool FacesDetectAllFeaturePoints { get; set; }

        public bool FacesDetectBaseFeaturePoints { get; set; }

        public bool FacesDetectProperties { get; set; }

        public NLivenessMode FacesLivenessMode { get; set; }

        public byte FacesLivenessThreshold { get; set; }

        public int FacesLivenessBlinkTimeout { get; set; }

        public byte FingersQualityThreshold { get; set; }

        public byte IrisesQualityThreshold { get; set; }

        public void Initialize()
        {
        }

        public NBiometricTask CreateTask(NBiometricOperations operations, NSubject subject)
        {
            NBiometricTask task = new NBiometricTask();
            if (subject != null)
            {
                task.Subjects.Add(subject);
            }
            return task;
        }

        public void PerformTask(NBiometricTask task)
        {
            task.Error = new NotSupportedException(NoEngine);
            task.Status = NBiometricStatus.InternalError;
        }

        public IAsyncResult BeginPerformTask(NBiometricTask task, AsyncCallback callback, object state)
        {
            return Begin(() =>
            {
                PerformTask(task);
                return task;
            }, callback, state);
        }

        public NBiometricTask EndPerformTask(IAsyncResult asyncResult)
        {
            return End<NBiometricTask>(asyncResult);
        }

        public NBiometricStatus CreateTemplate(NSubject subject)
        {
            return NBiometricStatus.InternalError;
        }

        public IAsyncResult BeginCreateTemplate(NSubject subject, AsyncCallback callback, object state)
        {
            return Begin(() => CreateTemplate(subject), callback, state);
        }

        public NBiometricStatus EndCreateTemplate(IAsyncResult asyncResult)
        {
            return End<NBiometricStatus>(asyncResult);
        }

        /// <summary>Nothing runs long enough to be cancelled.</summary>
        public void Cancel()
        {
        }

        public void Dispose()
        {
        }

        private static IAsyncResult Begin<T>(Func<T> operation, AsyncCallback callback, object state)
        {
            TaskCompletionSource<T> completion = new TaskCompletionSource<T>(state);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                completion.SetResult(operation());
                if (callback != null)
                {
                    callback(completion.Task);
                }
            });
            return completion.Task;
        }

        private static T End<T>(IAsyncResult asyncResult)
        {
            return ((Task<T>)asyncResult).GetAwaiter().GetResult();
        }
    }
}
