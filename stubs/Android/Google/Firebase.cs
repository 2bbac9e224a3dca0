// Stands in for Google Play services' Task and its AsAsync extension (Xamarin.GooglePlayServices.Tasks)
// and for Firebase.Iid (Xamarin.Firebase.Iid): the instance id token, made once per data folder and kept.
using System;
using System.IO;
using System.Security.Cryptography;
using Galnetro.Stubs.Phone;

namespace Android.Gms.Tasks
{
    /// <summary>A Play services task: work whose result arrives later.</summary>
    public class Task
    {
        internal Task(System.Threading.Tasks.Task<object> work)
        {
            Work = work;
        }

        internal System.Threading.Tasks.Task<object> Work { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static async System.Threading.Tasks.Task<TResult> AsAsync<TResult>(this Android.Gms.Tasks.Task task) => (TResult)await task.Work;
    }
}

namespace Firebase.Iid
{
    public interface IInstanceIdResult
    {
        string Id { get; }
        string Token { get; }
    }

    public sealed class FirebaseInstanceId
    {
        static readonly object Lock = new object();

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        static string TokenFile => Path.Combine(DataFolder.Path, "firebase", "instance_id_token");

        public Android.Gms.Tasks.Task GetInstanceId() =>
            new Android.Gms.Tasks.Task(System.Threading.Tasks.Task.Run<object>(() => new InstanceIdResult(ReadOrCreateToken())));

        /// <summary>What a token reset does: the next request makes a new token.</summary>
        internal static void DeleteToken()
        {
            lock (Lock)
                File.Delete(TokenFile);
        }

        static string ReadOrCreateToken()
        {
            lock (Lock)
            {
                if (File.Exists(TokenFile))
                    return File.ReadAllText(TokenFile);
                var id = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
                var token = id + ":" + Convert.ToBase64String(RandomNumberGenerator.GetBytes(96)).Replace('+', '-').Replace('/', '_').TrimEnd('=');
                Directory.CreateDirectory(Path.GetDirectoryName(TokenFile));
                File.WriteAllText(TokenFile, token);
                return token;
            }
        }

        sealed class InstanceIdResult : IInstanceIdResult
        {
            public InstanceIdResult(string token)
            {
                Token = token;
            }

            public string Id => Token.Substring(0, Token.IndexOf(':'));
            public string Token { get; }
        }
    }
}
