/*
 * Fills one ranking row with points, a rank label and an avatar. The current player's row shows
 * the profile marker and the player's own picture, or a default image. Other rows use an icon
 * loaded from Resources by id.
 */
using Assets.Casino.Scripts.Controller;
using UnityEngine;
using UnityEngine.UI;

public class TournamentRankItem : MonoBehaviour
{
    public Text PointText;
    public Text RankText;
    public Image ProfileImg;
    public Image FacebookImg;
    public Text WinToRankText;

    public void SetRank(int rank, long point, int userId, string facebookId, bool isCurrentUser = false)
    {
        // For the current player with zero points, the rank label is replaced by the win-to-rank
        // text.
        if (point == 0 && isCurrentUser)
        {
            WinToRankText.gameObject.SetActive(true);
            RankText.gameObject.SetActive(false);
        }
        else
        {
            WinToRankText.gameObject.SetActive(false);
            RankText.gameObject.SetActive(true);
        }
        PointText.text = point.ToString("#,##0");
        RankText.text = "#" + rank;

        if (isCurrentUser)
        {
            Debug.Log("I am called");
            if (UserController.Instance.facebookUserSprite != null)
            {
               
                FacebookImg.sprite = UserController.Instance.facebookUserSprite;
            }
            else
            {
                // Falls back to the defaultUser sprite from Resources when no profile sprite is
                // loaded.
                Sprite spriteFB = Resources.Load<Sprite>("defaultUser");
                FacebookImg.sprite = spriteFB;
            }
        }
        else
        {
            //Update FB icon.
            Sprite spriteFB = Resources.Load<Sprite>("fbIcons/" + facebookId);
            // Resources.Load returns null when no asset exists under fbIcons with this id, which
            // leaves the image without a sprite.
            FacebookImg.sprite = spriteFB;
        }

        if (isCurrentUser)
        {
            ProfileImg.gameObject.SetActive(true);
        }
        else
        {
            ProfileImg.gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
