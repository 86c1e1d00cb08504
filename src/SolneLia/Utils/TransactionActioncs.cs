/*
 * Builds short change-description strings from a field name and its old and new values.
 */
using System;

namespace SolneLia.Utils
{
    public static class TransactionAction
    {
        public const string Created = "Item created";
        public static string Updated(Tuple<string, string, string> change)
        {
            return Updated(change, null);
        }
        /// <summary>
        /// Joins the name, verb, old value and new value in that order. For example,
        /// ("Caption","A","B") with a null action gives "Caption amended from A to B".
        /// </summary>
        public static string Updated(Tuple<string, string, string> change, string action)
        {
            return change.Item1 + " " + (action ?? "amended") + " from " + change.Item2 + " to " + change.Item3;
        }
    }
}
