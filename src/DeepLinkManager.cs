using UnityEngine;
using System.Web;

public class DeepLinkManager : MonoBehaviour
{
    [Header("실행파일명 작성(소문자)")]
    [SerializeField]
    private string fileName;
    string uuid;

    private void Start()
    {
        // 커맨드 라인 인자에서 딥링크 확인
        string[] args = System.Environment.GetCommandLineArgs();

        foreach (var arg in args)
        {
            // If several arguments match, the last one processed sets uuid.
            if (arg.StartsWith(fileName + "://"))
            {
                uuid = GetQueryParameter(arg, "uuid");
                DeepLinkHandle(uuid);
            }
        }

        if(string.IsNullOrEmpty(uuid))
            SingletonDonDestoryMono<PopupManager>.Instance.PopupOpen(false, "로그인이 필요한 서비스입니다.\r\n올바른 방법으로 실행해 주세요", () => { Application.Quit(); });
    }

    private string GetQueryParameter(string url, string key)
    {
        try
        {
            return HttpUtility.ParseQueryString(new System.Uri(url).Query)[key];
        }
        catch (System.Exception e)
        {
            Debug.LogError("URL 파싱 중 오류 발생: " + e.Message);
            // A null here, or one from a missing key, leaves uuid unset, which triggers the quit
            // popup in Start.
            return null;
        }
    }

    void DeepLinkHandle(string uuid)
    {
        if (uuid != null)
        {
            NetworkManager.uuid = uuid;
        }
    }
}
