/*
 * Displays one leaderboard. On Start it requests all leaderboards through PomeloConnector and
 * picks the one at Index. It then shows that board's name and up to five rank rows built from a
 * prefab inside a grid.
 */
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardItem : MonoBehaviour
{
    public int Index;
    public Text TitleText;
    public Button ExpandButton;
    public GameObject RankItemPrfb;
    public GridLayoutGroup RankItemGrid;

    // Runs when RankWindow first opens in a lobby visit: this board takes the leaderboard at its
    // Index from the reply, its name and its ranks.
    void Start()
    {
        PomeloConnector.Instance.Execute(AppClient.GetLeaderboardRoute, new JsonObject(),
            delegate(JsonObject data)
            {
                // Index must be within the reply's "leaderboards" array, or the cast and lookup
                // throw inside the callback.
                var board = (JsonObject)((JsonArray)data["leaderboards"])[Index];
                SetTitleText((string)board["name"]);
                // The ranks JSON is turned back into a string so JsonHelper can deserialize it
                // into typed Rank objects.
                SetRankItems(JsonHelper.DeserializeObject<List<Rank>>(board["ranks"].ToString()));
            });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetTitleText(string name)
    {
        TitleText.text = name;
    }

    public void SetRankItems(List<Assets.Casino.Scripts.Model.Rank> ranks)
    {
        if (ranks == null)
        {
            return;
        }

        // Caps the rows at five; positions start at 1, so ranks[0] is shown as rank 1.
        for (int i = 0; i < (ranks.Count > 5 ? 5 : ranks.Count); i++)
        {
            Assets.Casino.Scripts.Model.Rank rank = ranks[i];
            GameObject go = GameObject.Instantiate(RankItemPrfb, Vector3.zero, Quaternion.identity) as GameObject;
            go.transform.localPosition = Vector3.zero;
            go.transform.SetParent(RankItemGrid.transform);
            // SetParent keeps the world transform by default, so the local scale is reset to 1
            // after parenting under the grid.
            go.transform.localScale = new Vector3(1, 1, 1);
            go.GetComponent<RankItem>().SetRankItem(rank.userName, rank.facebookId, i + 1, rank.chips);
        }
    }
}
