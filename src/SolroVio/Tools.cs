/*
 * Static helpers shared across the game: asset and memory cleanup, mapping world positions into
 * canvas space, reseeded random numbers, time comparisons and clerk affection progress.
 * GetClerkLoveRate depends on UpdateLoveData to clamp experience and set the level before it
 * computes a fraction from ConstData.CLERK_LOVE_EXP_TYPE.
 */
using UnityEngine;
using System;

namespace SolroVio
{
    public class Tools
    {
        public static void Collect()
        {
            Resources.UnloadUnusedAssets();

            // 強制釋放記憶體
            System.GC.Collect();
        }

        /// <summary>
        /// Returns the zero vector when uiCam is null. Otherwise it projects the point with
        /// Camera.main rather than uiCam, then converts it into canvasRectTrans local space using
        /// uiCam. The Vector2 result is returned with z = 0.
        /// </summary>
        public static Vector3 WorldToScreenPoint(Camera uiCam, RectTransform canvasRectTrans, Vector3 worldPosition)
        {
            if (uiCam == null)
                return Vector3.zero;

            Vector2 screen;
            Vector2 viewPos = Vector2.zero;
            screen = RectTransformUtility.WorldToScreenPoint(Camera.main, worldPosition);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectTrans, screen, uiCam, out viewPos);

            return viewPos;
        }

        /// <summary>
        /// Reseeds Unity's global generator from a new Guid hash on every call, which also changes
        /// the sequence for any other code using UnityEngine.Random. With the int overload, max is
        /// exclusive.
        /// </summary>
        public static int GetRandom(int min, int max)
        {
            UnityEngine.Random.InitState(System.Guid.NewGuid().GetHashCode());

            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>
        /// The float overload reseeds the same way, but its max is inclusive.
        /// </summary>
        public static float GetRandom(float min, float max)
        {
            UnityEngine.Random.InitState(System.Guid.NewGuid().GetHashCode());

            return UnityEngine.Random.Range(min, max);
        }

        #region 比較時間

        /// <summary>
        /// Duration makes the difference absolute, so argument order does not matter. The seconds
        /// pass through float via Convert.ToSingle, so the returned double carries only float
        /// precision.
        /// </summary>
        public static double CompareDateTimeToSeconds(DateTime dateTime1, DateTime dateTime2)
        {
            var timeSpan1 = new TimeSpan(dateTime1.Ticks);
            var timeSpan2 = new TimeSpan(dateTime2.Ticks);
            var timeSpan3 = timeSpan1.Subtract(timeSpan2).Duration();
            return Convert.ToSingle(timeSpan3.TotalSeconds);
        }

        #endregion

        /// <summary>
        /// 因顧客是否有在此時段
        /// </summary>
        /// <param name="time"></param>
        /// <param name="start">Ex.10:21 or 22:01</param>
        /// <param name="end">Ex.10:21 or 22:01</param>
        /// <returns></returns>
        public static bool IsInTime(TimeSpan time, string start, string end)
        {
            TimeSpan fromTime;
            TimeSpan toTime;
            // Returns false unless both strings parse as TimeSpan. When start <= end, both ends
            // are inclusive. When start > end, the window wraps midnight: "22:01" to "01:00"
            // accepts 23:30 and 00:30 but rejects 12:00.
            if (TimeSpan.TryParse(start, out fromTime) && TimeSpan.TryParse(end, out toTime))
            {
                if (fromTime <= toTime)
                {
                    return time >= fromTime && time <= toTime;
                }
                else
                {
                    return time >= fromTime || time <= toTime;
                }
            }
            return false;
        }

        /// <summary>
        /// Updates exp and level through ref and returns value unchanged only if the table is
        /// empty. Exp 300 gives level 1, start 100 and end 500, so the result is (300-100)/400 =
        /// 0.5. Exp 1000 gives level 4, which is clamped to 3; then start and end are both 1000,
        /// 0/0 is NaN, and 100 is returned. The result is rounded to 4 decimals.
        /// </summary>
        public static float GetClerkLoveRate(float value, ref int exp, ref int level)
        {
            if (UpdateLoveData(ref exp, ref level))
            {
                level = Mathf.Clamp(level, 0, ConstData.CLERK_LOVE_EXP_TYPE.Length - 1);
                var levelStartExp = level == 0 ? 0 : ConstData.CLERK_LOVE_EXP_TYPE[level - 1];
                var levelEndExp = ConstData.CLERK_LOVE_EXP_TYPE[level];
                var valueRet = (float)(exp - levelStartExp) / (float)(levelEndExp - levelStartExp);
                valueRet = float.IsNaN(valueRet) ? 100f : valueRet;
                return (float)Math.Round(valueRet, 4);
            }
            return value;
        }

        /// <summary>
        /// Clamps exp to between 0 and the last threshold, then scans from the highest threshold
        /// down. Level becomes the index of the first match plus one: 600 gives 2, 1000 gives 4,
        /// and -5 clamps to 0 and gives level 0.
        /// </summary>
        public static bool UpdateLoveData(ref int exp, ref int level)
        {
            if (ConstData.CLERK_LOVE_EXP_TYPE.Length == 0)
            {
                return false;
            }
            int lastIndex = ConstData.CLERK_LOVE_EXP_TYPE.Length - 1;
            exp = Mathf.Clamp(exp, 0, ConstData.CLERK_LOVE_EXP_TYPE[lastIndex]);
            for (int i = lastIndex; i >= 0; i--)
            {
                if (exp >= ConstData.CLERK_LOVE_EXP_TYPE[i])
                {
                    level = i + 1;
                    return true;
                }
            }
            level = 0;
            return true;
        }

        /// <summary>
        /// id is 1-based, since id - 1 indexes clerksData, and clothIndex picks the outfit's exp
        /// entry. An exp at or above the last threshold counts as full.
        /// </summary>
        public static bool IsClerkLoveExpFull(int id, int clothIndex = 0)
        {
            int exp = MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData[id - 1].LoveExps[clothIndex];
            return exp >= ConstData.CLERK_LOVE_EXP_TYPE[ConstData.CLERK_LOVE_EXP_TYPE.Length - 1];
        }
    }
}
