using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a leaderboard: rank, player name, chips and Facebook picture.
/// </summary>
public class RankItem : MonoBehaviour
{
    public Text RankText;
    public Text NameText;
    public Text ChipsText;
    public Image FacebookImg;

    public void SetRankItem(string userName, string facebookId, int rank, long chips)
    {
        RankText.text = "#" + rank;
        NameText.text = userName;
        ChipsText.text = chips.ToString("#,##0");
        FacebookImg.sprite = Resources.Load<Sprite>("fbIcons/" + facebookId);
    }
}
