/*
 * Element kinds; White is the only value declared here.
 */
namespace Common {
    public enum Element {
        White,
    }
}
