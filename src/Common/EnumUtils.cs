/*
 * Extension predicates on the Category flags: most test one bit, so a category with several flags
 * can pass several checks.
 */
using System.Runtime.CompilerServices;

namespace Common {
	public static class EnumUtils {

        public static bool IsRegularHero(this Category c) {
            return (c & Category.RegularHero) != 0;
        }

        public static bool IsTitan(this Category c) {
            return (c & Category.Titan) != 0;
        }

        public static bool IsTotemUnit(this Category c) {
            return (c & Category.Totem) != 0;
        }

        /// <summary>
        /// Invoker is matched by equality, not by bit, so Invoker combined with other flags counts
        /// only if those include hero or titan.
        /// </summary>
        public static bool IsArmyUnit(this Category c) {
            return c == Category.Invoker || c.IsRegularHero() || c.IsTitan();
        }

        public static bool IsDps(this Category c) {
            return (c & Category.Dps) != 0;
        }

        public static bool IsTank(this Category c) {
            return (c & Category.Tank) != 0;
        }

        public static bool IsSupport(this Category c) {
            return (c & Category.Support) != 0;
        }
    }
}
