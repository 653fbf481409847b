/*
 * Supplies shared no-op and constant bodies that Manager.BindMethods assigns as default hooks,
 * with one Empty overload per delegate shape. Overloads that take object parameters bind to
 * delegates with more specific reference-type parameters through delegate contravariance.
 * ReturnTrue binds to DCondition this way, and the object overload binds to DRecordDamage.
 */
using System;
using System.Collections.Generic;

namespace FightingBehavior
{
    public static class Methods
    {
        public static void Empty() { }
        public static void Empty(PCController arg) { }
        public static void Empty(Dictionary<string, object> arg) { }
        public static void Empty(bool arg, bool arg2) { }
        public static void Empty(IController arg, IController arg2) { }
        public static void Empty(object arg, object arg2, int arg3) { }
        public static void Empty(int monster_id, int score, Action MakeTreasure) { }
        public static void Empty(ref System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, int>> output, NPCController monster) { }

        public static bool ReturnTrue(object arg, object arg2, object arg3)
        {
            return true;
        }

        public static bool ReturnFalse()
        {
            return false;
        }
    }
}
