/*
 * Plain data holder for a challenge result: level, count, total, award, goal and points, all held
 * as 64-bit integers.
 */
namespace Assets.Casino.Scripts.Model
{
    public class ChallengeResult
    {
        public long level { get; set; }
        public long count { get; set; }
        public long total { get; set; }
        public long award { get; set; }
        public long goal { get; set; }
        public long points { get; set; }
    }
}
