/*
 * Tracks one tournament for the current user. Both constructors seed ranks with three zeroed
 * TournamentRank entries. UpdateFromTournamentResult copies the timing, totals, id and completion
 * flag from a TournamentResult, parsing the two time strings through JsonHelper. IsStart becomes
 * true once an update supplies a non-empty id. UserId reads the logged-in user from UserController
 * on every access, so UserController.Instance.User must be set before it is read.
 */
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Common;
using System;
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class Tournament
    {
        public bool IsStart
        {
            get
            {
                return !String.IsNullOrEmpty(this.TournamentId);
            }
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves UserRank at 0 and TournamentId
        /// null, so IsStart stays false until an update supplies an id.
        /// </summary>
        public Tournament(string slotCode, TournamentGroup group)
        {
            this.SlotCode = slotCode;
            this.ranks = new List<TournamentRank>();
            this.TournamentGroup = group;
            this.IsCompleted = false;
            // ADD MOCK dATA
            this.ranks.Add(new TournamentRank());
            this.ranks.Add(new TournamentRank());
            this.ranks.Add(new TournamentRank());
        }

        /// <summary>
        /// UserRank starts at 1000, the same value UpdateFromTournamentResult assigns when chips is
        /// zero.
        /// </summary>
        public Tournament()
        {
            this.UserRank = 1000;
            this.ranks = new List<TournamentRank>();
            this.TournamentGroup = new TournamentGroup();
            this.IsCompleted = false;
            // ADD MOCK dATA
            this.ranks.Add(new TournamentRank());
            this.ranks.Add(new TournamentRank());
            this.ranks.Add(new TournamentRank());
        }

        public List<TournamentRank> ranks { get; set; }
        public long chips { get; set; }
        public long betTotal { get; set; }
        public long totalPrize { get; set; }
        public float tournamentLeftTime { get; set; }

        public int UserId
        {
            get
            {
                return UserController.Instance.User.id;
            }
        }

        public int UserRank { get; set; }

        public bool IsCompleted;
        public string TournamentId;

        public string SlotCode;
        public TournamentGroup TournamentGroup;

        public DateTime StartTime;

        public DateTime EndTime;


        /// <summary>
        /// The result's ranks and user_Id are not copied, so ranks keeps whatever list it already
        /// held.
        /// </summary>
        public void UpdateFromTournamentResult(TournamentResult result)
        {
            this.tournamentLeftTime = result.tournamentLeftTime;
            this.TournamentId = result.id;
            this.StartTime = JsonHelper.ConvertJsonStringToDateTime(result.startTime);
            this.EndTime = JsonHelper.ConvertJsonStringToDateTime(result.endTime);
            this.chips = result.chips;
            this.betTotal = result.betTotal;
            this.totalPrize = result.totalPrize;
            this.IsCompleted = result.complete;
            // A zero chip total resets the user to rank 1000. Any other total leaves UserRank
            // unchanged, because this method never reads a rank from the result.
            if (this.chips == 0)
            {
                this.UserRank = 1000;
            }
        }
    }
}
