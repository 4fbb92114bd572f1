/*
 * Defines a web view contract: events report navigation start, finish, progress, errors, console
 * output and scheme requests, while methods drive navigation, cookies, script execution and HTML
 * content.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace XLib.Renderer {
    public interface IHWebView {
        /// <summary>
        /// Unlike the other events, a handler returns a bool for the given string.
        /// </summary>
        event Func<string, bool> WillLoad;
        event Action<string> PageFinished;
        event Action<string> PageStart;
        event Action<string> LoadError;
        event Action<object> NewWindow;
        event Action Close;
        event Action<string, string> ConsoleMessage;
        event Action<string> Scheme;
        event Action<int> PercentChanged;

        void GoBack ();
        void GoForward ();
        void Reload ();
        void RemoveCookie ();
        List<Cookie> GetCookies ();
        void Load (Uri page);
        void Go (string url);
        /// <summary>
        /// Script returns nothing, so use EvaluateJavascript when the script's string result is
        /// needed.
        /// </summary>
        void Script (string javascript);
        bool CanGoBack { get; }
        bool CanGoForward { get; }
        void AddAgent (string agent);
        String UserAgent { get; set; }
        Task<string> EvaluateJavascript (string javascript);
        void SetHtml (string html);
        string CurrentUrl { get; }
    }
}
