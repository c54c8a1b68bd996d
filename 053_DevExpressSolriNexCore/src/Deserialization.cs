/*
 * Reads one named value from a SerializationInfo and casts it to string, bool or int. GetValue
 * throws when no value was stored under that exact name.
 */
namespace DevExpress.SolriNex.Core
{
    using System.Runtime.Serialization;

    #region Deserialization
    public abstract class Deserialization
    {
        #region GetString
        public static string GetString(SerializationInfo aInfo, string aPropName)
        {
            return (string)aInfo.GetValue(aPropName, typeof(string));
        }
        #endregion

        #region GetBool
        public static bool GetBool(SerializationInfo aInfo, string aPropName)
        {
            return (bool)aInfo.GetValue(aPropName, typeof(bool));
        }
        #endregion

        #region GetInt
        public static int GetInt(SerializationInfo aInfo, string aPropName)
        {
            return (int)aInfo.GetValue(aPropName, typeof(int));
        }
        #endregion
    }
    #endregion
}
