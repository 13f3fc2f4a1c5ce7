/*
 * Shows a slot machine's spin challenge. InitChallenge asks the server for a slot's current
 * challenge and fills the side panel with its goal, level, spin count and progress.
 * UpdateChallenge takes a result supplied by other code and refreshes the same panel. When points
 * reach the goal, it also shows the win panel with the award, plays a sound, flies coins and hides
 * the panel after three seconds. It then fetches the next challenge using the slot id saved by the
 * last InitChallenge, so InitChallenge must run first.
 */
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using DG.Tweening;
using SimpleJson;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Casino.SlotScripts.Common
{
    public class ChallengeManager : MonoBehaviour
    {

        public TextMeshProUGUI goalText;
        public TextMeshProUGUI spinCountText;
        public TextMeshProUGUI levelText;
        public TextMeshProUGUI awardText;
        public TextMeshProUGUI awardLevelText;

        public GameObject winPanel;
        public GameObject descriptionPanel;

        public TextMeshProUGUI descriptionGoalText;
        public TextMeshProUGUI descriptionAwardText;
        public TextMeshProUGUI descriptionSpinCountText;

        public AudioSource awardAudio;

        public Slider pointSlider;

        public RectTransform CoinTrans;

        public Image challengeLeftPanelBG;

        /// <summary>
        /// Saved by InitChallenge so that UpdateChallenge can request the next challenge after a
        /// win.
        /// </summary>
        string slotId;

        public void Start()
        {

        }

        public void Update()
        {
        }

        public void InitChallenge(string slotId, bool enableBG = false)
        {

            if (enableBG)
            {
                challengeLeftPanelBG.gameObject.SetActive(true);
            }
            else{
                challengeLeftPanelBG.gameObject.SetActive(false);
            }

            this.slotId = slotId;

            JsonObject postObject = new JsonObject();
            postObject["slotId"] = slotId;

            // The callback runs when the server replies; if the deserialized result is null, the
            // panel is left as it was.
            PomeloConnector.Instance.Execute(AppClient.SlotGetChallengeRoute, postObject, (JsonObject data) =>
            {
                ChallengeResult challengeResult = JsonHelper.DeserializeObject<ChallengeResult>(data["result"]);

                if (challengeResult != null)
                {
                    this.UpdatePanel(challengeResult);
                }
            });
        }

        void UpdatePanel(ChallengeResult result)
        {
            goalText.text = longToString((long)result.goal);
            levelText.text = result.level + "";
            spinCountText.text = result.count + "/" + result.total;

            // Progress is points over goal, capped at 1: 30 of 120 gives 0.25, and 150 of 120
            // gives 1. A zero goal empties the slider instead of dividing by zero.
            if (result.goal != 0)
            {
                UnityEngine.Debug.Log("Slider value should be:" + result.points / result.goal);
                pointSlider.value = (double)result.points / (double)result.goal >= 1 ? 1f : (float)((double)result.points / (double)result.goal);
            }else
            {
                pointSlider.value = 0;
            }
           



            descriptionGoalText.text = result.goal.ToString("#,##0");
            descriptionAwardText.text = "+ " + result.award.ToString("#,##0");
            descriptionSpinCountText.text = result.count + "/" + result.total;
        }

        public void OpenDescriptionPanel()
        {
            descriptionPanel.SetActive(true);
        }

        public void CloseDescriptionPanel()
        {
            descriptionPanel.SetActive(false);
        }

        public void UpdateChallenge(ChallengeResult result)
        {
            if (result != null)
            {
                UpdatePanel(result);
            }

            // A null result never counts as a win, and reaching the goal exactly is enough.
            if (result != null && result.points >= result.goal)
            {
                winPanel.SetActive(true);

                awardAudio.Play();

                awardLevelText.text = result.level.ToString();
                awardText.text = "+ " + result.award.ToString("#,##0");

                FlyImageEffect.Instance.FlyToTopCoin(CoinTrans, OnFlyCoinMoveEnd);

                StartCoroutine(DelayHideAwardPanel(3));

                // Called without enableBG, so the left panel background is hidden after each win.
                InitChallenge(this.slotId);
            }
        }



        /// <summary>
        /// Runs as a coroutine on this component, so the win panel stays visible for delayTime
        /// seconds of scaled game time.
        /// </summary>
        IEnumerator DelayHideAwardPanel(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            winPanel.SetActive(false);
        }


        public void OnFlyCoinMoveEnd()
        {
        }

        string longToString(long number)
        {
            // The thresholds are strict, so 1000 stays "1000", while 1500 becomes "1K" and
            // 2,500,000 becomes "2M". Values are always rounded down, and numbers of 1000 or less,
            // including negatives, are printed unchanged.
            if (number > 1000000000)
            {
                return ((long)Math.Floor(number / (Double)1000000000)).ToString() + "B";
            }
            if (number > 1000000)
            {
                return ((long)Math.Floor(number / (Double)1000000)).ToString() + "M";
            }
            if (number > 1000)
            {
                return ((long)Math.Floor(number / (Double)1000)).ToString() + "K";
            }
            return number.ToString();
        }
    }
}
