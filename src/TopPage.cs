/*
 * Fills a leaderboard from JSON sent back by WebManager. Enabling the page requests the survival
 * board; each category button clears the rows, requests its board and disables only the button
 * named after it. UpdateTop adds one row per entry with alternating shades, then moves the last
 * row into PlayerRankLine and highlights it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopPage : MonoBehaviour
{
    public GameObject PlayerLine;
    public GameObject TopList;

    public GameObject PlayerRankLine;

    [SerializeField]
    public GameObject[] Buttons;

    private Color color_bright = new Color(255 / 255f, 255 / 255f, 255 / 255f, 255 / 255f);
    private Color color_dark = new Color(204 / 255f, 204 / 255f, 204 / 255f, 255 / 255f);
    private Color color_mine = new Color(255 / 255f, 247 / 255f, 153 / 255f, 255 / 255f);

    [System.Serializable]
    [SerializeField]
    public class topList
    {
        public topinfo[] lines;
    }

    [System.Serializable]
    public class topinfo
    {
        public string rank;
        public string name;
        public string score;
        public string platform;
    }
    
    void OnEnable()
    {
		PressedButton("survival");
    }


    void OnDisable()
    {
        foreach (Transform child in TopList.transform)
            Destroy(child.gameObject);

        foreach (Transform child in PlayerRankLine.transform)
            Destroy(child.gameObject);
    }

    public void UpdateTop(string results)
    {
		// JsonUtility needs an object with a lines array whose items have rank, name, score and
		// platform fields matching these names.
		topList topData = JsonUtility.FromJson<topList>(results);

        GameObject CurrentLine = null;

        bool IsBrightColor = true;
        int currRank = 0;

        foreach (topinfo dataLine in topData.lines)
        {
            currRank++;
            CurrentLine = Instantiate(PlayerLine);
            CurrentLine.GetComponent<ToplistLine>().Init(dataLine, currRank);

            CurrentLine.transform.SetParent(TopList.transform);
            CurrentLine.transform.SetAsLastSibling();
            CurrentLine.transform.localScale = new Vector3(1, 1, 1);

            // Shades alternate starting from bright, so rows 1, 3, 5 are bright and 2, 4 dark.
            CurrentLine.GetComponent<Image>().color = IsBrightColor ? color_bright : color_dark;
            IsBrightColor = !IsBrightColor;
        }

        // Null only when the list was empty; otherwise the final entry leaves TopList and is shown
        // alone in PlayerRankLine.
        if (CurrentLine != null)
        {
            CurrentLine.GetComponent<Image>().color = color_mine;
            CurrentLine.transform.SetParent(PlayerRankLine.transform, false);
            RectTransform rectTransform = CurrentLine.GetComponent<RectTransform>();

            rectTransform.anchorMax = rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
            rectTransform.localPosition = new Vector2(0, 0);
        }
    }

    public void DownloadResults(string ratingtype)
    {
        // Clears the shown rows now, as the reply arrives later through UpdateTop.
        OnDisable();
        WebManager.Instance.DownloadResults(this, ratingtype);
    }

    public void PressedButton(string type)
    {
        DownloadResults(type);
        foreach(GameObject button in Buttons)
        {
            // Buttons are matched to rating types by GameObject name.
            button.GetComponent<Button>().interactable = button.name != type;
        }
    }
}
