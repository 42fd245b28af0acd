/*
 * Shows one leaderboard row and lets the player rename it. setData only stores rank, rename
 * permission, count, name and index; Init, run from Start, applies them, so setData must be called
 * before the row's first frame. The rename button opens ReNamePanel through UIManager, passing
 * this row, and plays a button sound. Ending an edit in the input field commits the name to the
 * label and, by stored index, to LeaderboardDataCom.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.managers.uimgr;
using Assets.Scripts.utility.Singleton;
using UnityEngine.EventSystems;
using Assets.Scripts.SavaData;
using Assets.Scripts.managers.resourcemgr;

public class PlayerEntryUI : MonoBehaviour
{
    public GameObject RenamedBtn;

    public Text cnt_text;
    public Text PlayName_Text;
    public Text top_text;
    public Image D;
    public InputField NameInputField;

    protected int inx;
    
    /// <summary>
    /// Holds setData's arguments until Init reads them; defaults to zero, false and null if setData
    /// never ran.
    /// </summary>
    private (int top, bool reName, int cnt, string name, int inx) _setData;
    // Start is called before the first frame update
    void Start()
    {
        Init();
        NameInputField.onEndEdit.AddListener(ReNameEndEdit);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    protected void Init()
    {
        // Ranks 1 to 3 get a medal sprite built from a texture loaded from Images; any other rank,
        // including 0, shows its number as text instead.
        switch (_setData.top)
        {
            case 1:
                Texture2D firstMedal = TSingleton<ResourceManager>.Instance.LoadResource("Images/1_2", typeof(Texture2D)) as Texture2D;
                Debug.Log(firstMedal);
                D.sprite = Sprite.Create(firstMedal, new Rect(0, 0, firstMedal.width, firstMedal.height), new Vector2(0.5f, 0.5f));
                break;

            case 2:
                Texture2D secondMedal = TSingleton<ResourceManager>.Instance.LoadResource("Images/2_3", typeof(Texture2D)) as Texture2D;
                D.sprite = Sprite.Create(secondMedal, new Rect(0, 0, secondMedal.width, secondMedal.height), new Vector2(0.5f, 0.5f));
                break;

            case 3:
                Texture2D thirdMedal = TSingleton<ResourceManager>.Instance.LoadResource("Images/3_4", typeof(Texture2D)) as Texture2D;
                D.sprite = Sprite.Create(thirdMedal, new Rect(0, 0, thirdMedal.width, thirdMedal.height), new Vector2(0.5f, 0.5f));
                break;
            default:
                top_text.text = _setData.top.ToString();
                top_text.gameObject.SetActive(true);
                break;
        }
        RenamedBtn.SetActive(_setData.reName);
        // The input field starts hidden and the name label shown.
        NameInputField.gameObject.SetActive(false);
        PlayName_Text.gameObject.SetActive(true);
        PlayName_Text.text = _setData.name;
        cnt_text.text = _setData.cnt.ToString();
        inx = _setData.inx;
        // The click listener is added each time Init runs.
        RenamedBtn.GetComponent<Button>().onClick.AddListener(OnRenamedBtnClick);
    }

    public void setData(int top, bool reName, int cnt, string name,int inx)
    {
        _setData = (top, reName, cnt, name,inx);
    }

    protected void OnRenamedBtnClick() {
        TSingleton<UIManager>.Instance.OpenUI("ReNamePanel", new object[] { this, _setData.cnt, _setData.top, _setData.name });
        TSingleton<Assets.Scripts.managers.soundmgr.SoundManager>.Instance.PlaySoundEffect("button");
    }
    public void ReName(string reName) {
        PlayName_Text.text = reName;
        RenamedBtn.gameObject.SetActive(false);
        // Also hides the rename button, so a row can be renamed once while it is shown.
        TSingleton<LeaderboardDataCom>.Instance.UpdateName(inx, reName);
    }

    public void ReNameEndEdit(string reName) {
        Debug.Log(reName);
        // An empty edit becomes a single space before being stored.
        if (reName == "") {
            reName = " ";
        }
        ReName(reName);
    }
}
