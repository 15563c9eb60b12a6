/*
 * Stand-in for Acr.UserDialogs: Loading shows a loading dialog on the stand-in device until its
 * handle is disposed.
 */
using System;
using Android;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogs();

        /// <summary>
        /// onCancel and cancelText are ignored in this stub; Acr.UserDialogs shows a cancel button
        /// when onCancel is set.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
        {
            if (show)
                Device.Print($"loading: {title}");
            return new LoadingDialog { Title = title, Showing = show };
        }

        class LoadingDialog : IProgressDialog
        {
            public string Title { get; set; }
            public bool Showing { get; set; }

            public void Dispose()
            {
                if (Showing)
                    Device.Print($"loading closed: {Title}");
                Showing = false;
            }
        }
    }
}
