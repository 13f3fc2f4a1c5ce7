/*
 * Reads server replies by their numeric code field. It knows one success code, one fatal code and
 * a set of logic error codes for tokens, tournaments and purchases. Its helpers compare a reply's
 * code with a given value or test it against the whole logic error set.
 */
using Assets.Casino.Scripts.Common;
using SimpleJson;

namespace Assets.Casino.Scripts.Common
{
    public class Code
    {
        public enum SuccessCode
        {
            OK = 200
        }

        public enum FatalErrorCode
        {
            FAIL = 500
        }

        public enum LogicErrorCode
        {
            FA_TOKEN_INVALID = 1001,

            T_ALREADY_ATTEND = 10000,
            T_NONE_ATTENDED = 10001,
            T_NOT_ALLOWED = 10002,
            T_RESULT_NOT_READY = 10003,
            T_CURRENT_RANK_NOT_FOUND = 10004,
            T_CROSS_SERVER = 10009,

            INITIAL_PURCHASE_NOT_EXIST = 6001,
            UNABLE_TO_VALIDATE_PURCHASE = 6002,
            TRANSACTION_EXIST = 6003,
            UNABLE_TO_MAP_ECONOMY_FROM_PURCHASE = 6004,
            PURCHASE_ERROR = 6005,
        }

        public static bool IsEqual(JsonObject obj, string key, int serverCode)
        {
            // The code starts at -1, which is also passed as the default to JsonHelper.GetValue;
            // no listed code equals -1.
            int code = -1;

            JsonHelper.GetValue(obj, key, out code, code);

            return code == serverCode;
        }

        public static bool IsEqual(JsonObject obj, int serverCode)
        {
            return IsEqual(obj, "code", serverCode);
        }

        public static int GetCode(JsonObject jsonObj)
        {
            int code = 500;
            int.TryParse(jsonObj["code"].ToString(), out code);
            return code;
        }

        public static bool IsOK(JsonObject jsonObj)
        {
            return IsEqual(jsonObj, (int) SuccessCode.OK);
        }

        public static bool IsLogicalError(JsonObject jsonObj)
        {
            // Membership is checked against every value of LogicErrorCode, so a code added to the
            // enum is picked up without changing this method. For example, 6003 returns true and
            // 500 returns false.
            var logicalErrorCodes = (LogicErrorCode[]) System.Enum.GetValues(typeof(LogicErrorCode));

            int code = GetCode(jsonObj);
            foreach (var logicalErrorCode in logicalErrorCodes)
            {
                if (code == (int) logicalErrorCode)
                    return true;
            }

            return false;
        }
    }
}
