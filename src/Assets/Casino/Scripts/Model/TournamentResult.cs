/*
 * Carries a tournament snapshot with its start and end times as strings.
 * Tournament.UpdateFromTournamentResult converts those times through JsonHelper and copies most
 * other fields, but not ranks or user_Id.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class TournamentResult
    {
        public string startTime { get; set; }
        public string endTime { get; set; }
        public float tournamentLeftTime { get; set; }
        public int user_Id { get; set; }
        public List<TournamentRank> ranks { get; set; }
        public long chips { get; set; }
        public long betTotal { get; set; }
        public long totalPrize { get; set; }
        public string id { get; set; }
        public bool complete { get; set; }
    }
}
