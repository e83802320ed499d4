/*
 * A new rank panel that shows a rank name and, when its background is pressed, fades out its
 * CanvasGroup and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewLevelPanelDisplay : MonoBehaviour
{
    public Text rankDisplyText;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void Init(string _rankName)
    {
        rankDisplyText.text = _rankName;
    }

    public void PressedBackground()
    {
        StartCoroutine(FadeScreen());
    }

    private IEnumerator FadeScreen()
    {
        CanvasGroup cg = gameObject.GetComponent<CanvasGroup>();
        cg.alpha = 1f;
        while (cg.alpha>0f)
        {
            // Alpha drops 2.5 per second, so the fade from 1 to 0 lasts about 0.4 seconds.
            cg.alpha -= Time.deltaTime*2.5f;
            yield return null;
        }
        Destroy(gameObject);
    }
}
