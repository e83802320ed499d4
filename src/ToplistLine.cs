/*
 * Fills one leaderboard row from a topinfo entry with rank, name and score. The rank falls back to
 * the row position, and "ios" selects sprites[0], anything else sprites[1].
 */
using UnityEngine;
using UnityEngine.UI;

public class ToplistLine : MonoBehaviour {

    public Text rank;
	public Text playername;
	public Text score;

	public Image image;

	public Sprite[] sprites;

	public void Init(TopPage.topinfo info, int _rank){
		rank.text = info.rank != null ? info.rank : _rank.ToString();
		score.text = info.score;
		playername.text = info.name;
		if(info.platform.Equals("ios")) image.sprite = sprites[0];
		else image.sprite = sprites[1];
	}
}
