using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine.Networking;
using Zensator;
using Zensator.DreamMagicBattle;
using Zensator.Network;

/// <summary>
/// Calls the game server. A failed call shows PopupManager's popup and changes no state.
/// </summary>
public static class NetworkManager
{
    private const int QuitTimeoutMilliseconds = 5000;
    private const int QuitPollMilliseconds = 10;

    public static string uuid;
    public static bool isLogin;
    public static bool isGuestLogin;

    public static void Login()
    {
        Send(OnLogin, "login", "uuid", uuid);
    }

    public static void StageClear(int grade, int stage, int level)
    {
        Send(null, "stageclear", "uuid", uuid, "grade", grade.ToString(), "stage", stage.ToString(), "level", level.ToString());
    }

    /// <summary>
    /// With waitForAnswer it returns once the server has answered (or after a timeout), since
    /// Application.Quit follows at once.
    /// </summary>
    public static void QuitGame(bool waitForAnswer)
    {
        UnityWebRequest req = Send(null, "quit", "uuid", uuid);
        if (!waitForAnswer)
            return;

        // The await continuation would only run on a later main-thread frame, so this waits on
        // the request itself.
        var watch = Stopwatch.StartNew();
        while (!req.isDone && watch.ElapsedMilliseconds < QuitTimeoutMilliseconds)
            Thread.Sleep(QuitPollMilliseconds);
    }

    private static void OnLogin(string body)
    {
        var (result, user) = JWebBase.ParseWebResponse<FmNetData_User>(body);
        if (result != "OK" || user == null)
        {
            ShowError(result);
            return;
        }
        FmNetDataCenter.User = user;
        isLogin = true;
    }

    /// <summary>
    /// Starts a GET of the route; onSuccess gets the reply body, failures show the popup.
    /// </summary>
    private static UnityWebRequest Send(Action<string> onSuccess, string method, params string[] segments)
    {
        var req = UnityWebRequest.Get(JWebBase.MakeUrl(JWebBase.BaseUrl, method, segments));
        req.certificateHandler = new AcceptAllCertificates();
        SendAsync().WrapErrors();
        return req;

        async Task SendAsync()
        {
            DownloadHandler handler = await JUnityWebRequest.SendWebRequest(req);
            if (handler == null || req.result == UnityWebRequest.Result.ConnectionError)
            {
                ShowError(req.error);
            }
            else if (req.result == UnityWebRequest.Result.ProtocolError)
            {
                ErrorJson error = null;
                try
                {
                    error = JsonConvert.DeserializeObject<ErrorJson>(handler.text);
                }
                catch (JsonException)
                {
                }
                ShowError(error?.error ?? req.error);
            }
            else
            {
                onSuccess?.Invoke(handler.text);
            }
            req.Dispose();
        }
    }

    private static void ShowError(string message)
    {
        var popup = SingletonDonDestoryMono<PopupManager>.Instance;
        popup.PopupOpen(false, message, popup.ClosePopup);
    }
}
