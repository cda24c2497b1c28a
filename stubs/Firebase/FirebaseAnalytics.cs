// Plain stand-in for Firebase Analytics (Firebase.Analytics), written for this project.
// Events are not sent anywhere; each one is written to the engine log.

namespace Firebase.Analytics {
    public static class FirebaseAnalytics {
        public static void LogEvent(string name, string parameterName, string parameterValue) {
            Stubs.Engine.Write("analytics: " + name + " " + parameterName + "=" + parameterValue);
        }
    }
}
