// Stand-in for the GameAnalytics SDK: the scripts only import its namespace.
namespace GameAnalyticsSDK {
    public class GameAnalytics { }
}
