/*
 * Shows one achievement level with a localized name, a description and a progress bar, and removes
 * itself on the first key or mouse button press.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementDisplay : MonoBehaviour {

    public Image bg;
    public Image img;
    public Image bar;
    public Image barbg;

    public Text nameText;
    public Text descrText;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.anyKeyDown)
        {
            Destroy(gameObject);
        }
	}

    public void Init(Achievement achieve, int result, int row, bool rotate)
    {
        // rotate mirrors the background and stretches both bars 0.11 further left; otherwise both
        // bars stretch 0.11 further right.
        if(rotate)
        {
            bg.transform.localScale = new Vector3(-1 * bg.transform.localScale.x, 1*bg.transform.localScale.y, 1*bg.transform.localScale.z);
            bar.rectTransform.anchorMin = bar.rectTransform.anchorMin + new Vector2(-0.11f, 0);
            barbg.rectTransform.anchorMin = barbg.rectTransform.anchorMin + new Vector2(-0.11f, 0);
        }
        else
        {
            bar.rectTransform.anchorMax = bar.rectTransform.anchorMax + new Vector2(0.11f, 0);
            barbg.rectTransform.anchorMax = barbg.rectTransform.anchorMax + new Vector2(0.11f, 0);
        }
        Debug.Log(row + "    " + achieve.name);
        img.sprite = achieve.levelSprite[row];
        nameText.text = LocalizationManager.instance.GetLocalizedValue("ach_name_" + achieve.name);
        // The localized description receives levelCount[row] as its {0} argument.
        descrText.text = string.Format(LocalizationManager.instance.GetLocalizedValue("ach_desc_" + achieve.name), achieve.levelCount[row]);
        // The fill is progress over the level's target, clamped to 0..1, so 7 of 10 gives 0.7 and
        // 15 of 10 gives 1.
        bar.fillAmount = Mathf.Clamp((float)result / achieve.levelCount[row], 0f, 1f);
    }
}
