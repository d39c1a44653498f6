/*
 * Lets a handler answer an authentication challenge by giving a username and password or by
 * cancelling.
 */
using System;

namespace Autodesk.Inventor.WebBrowser;

public interface IAuthCallback : IDisposable
{
    bool IsDisposed { get; }

    void Cancel();

    void Continue(string username, string password);
}
