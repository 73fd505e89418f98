/*
 * Backs the login screen, which starts hidden and clears both input fields each time it is
 * enabled. It shows error messages in a panel and toggles password masking. CheckString validates
 * input text against rules and returns false at the first rule broken, logging the reason.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Globalization;

public class LogInPanel : MonoBehaviour
{

    public InputField idInput;
    public InputField passwordInput;

    [SerializeField]
    Text errorText;

    [SerializeField]
    GameObject errorObject;

    [SerializeField]
    Button loginButton;

    [SerializeField]
    Button guestButton;

    [SerializeField]
    Button viewPassword;
    [SerializeField]
    bool isViewPW = false;

    void Awake()
    {
        gameObject.SetActive(false);

    }

    void OnEnable()
    {
        // Fields are cleared on every enable, so reopening the panel never shows earlier input.
        idInput.text = passwordInput.text = string.Empty;
    }

    public void GameExit()
    {
        Application.Quit();
    }


    public void ErrorPopup(string error)
    {
        errorText.text = error;
        if (!errorObject.activeSelf)
        {
            errorObject.SetActive(true);
        }
    }

    //로그인 화면 비밀번호 보이기.
    public void ViewPassWord(bool isView)
    {
        // An empty password field leaves the content type and isViewPW unchanged.
        if (!string.IsNullOrEmpty(passwordInput.text))
        {
            passwordInput.contentType =
                isView ? InputField.ContentType.Password : InputField.ContentType.Standard;

            // The content type change only shows once the label is redrawn.
            passwordInput.ForceLabelUpdate();

            isViewPW = !isView;
        }
    }

    //ID : 영문+숫자 mix (+ _ . 만 특수문자 사용 가능)[4 ~ 20]
    //Password : 영문 + 숫자 + 특수문자(!@#$%^&+=) 포함 [8 ~ 50]
    public bool CheckString(bool number, bool space, bool specialCharacters, bool koreaLanguage, string text, int min, int max)
    {
        // Length is checked inclusively. With min 4 and max 20, lengths 4 through 20 pass and a
        // 3-character text fails here.
        if (min > text.Length || max < text.Length)
        {
            Debug.Log("해당 문자는 너무 작습니다.(큽니다)");
            return false;
        }




        if (!space && text.Any(x => char.IsWhiteSpace(x)))
        {
            Debug.Log("해당 문자는 공백을 포함하고 있습니다.");
            return false;
        }

        if (!specialCharacters && ContainsSpecialCharacter(text))
        {
            Debug.Log("특수문자는 사용할 수 없습니다.");
            return false;
        }


        if (!number)
        {
            // Only the ASCII digits 0 to 9 are tested.
            for (int i = 0; i <= 9; i++)
            {
                if (text.Contains(i.ToString()))
                {
                    Debug.Log("숫자는 사용할 수 없습니다.");
                    return false;
                }
            }
        }

        if (!koreaLanguage)
        {
            var str = text.ToCharArray();
            for (int i = 0; i < str.Length; i++)
            {
                // OtherLetter covers Hangul syllables and also other caseless scripts such as CJK
                // ideographs.
                if (CharUnicodeInfo.GetUnicodeCategory(str[i]) == UnicodeCategory.OtherLetter)
                {
                    Debug.Log("한국어는 사용할 수 없습니다.");
                    return false;
                }
            }

        }

        return true;
    }


    bool ContainsSpecialCharacter(string input)
    {
        foreach (char c in input)
        {
            // Underscore and period count as special, since only letters, digits and whitespace
            // are exempt.
            if (!char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c))
            {
                return true; // 특수문자가 포함됨
            }
        }
        return false; // 특수문자가 없음
    }
}
