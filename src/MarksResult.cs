/*
 * Tracks completion of indexed steps; SomeFinished sets one flag, and AllFinished checks whether
 * every flag is set.
 */
using UnityEngine;

public class MarksResult {
    public bool[] marksResults;
    public MarksResult(int length) {
        marksResults = new bool[length];
        for(int a = 0; a < length; a++) {
            marksResults[a] = false;
        }
    }

    public void SomeFinished(int pOrder) {
        // An index outside 0 to length minus one throws IndexOutOfRangeException.
        marksResults[pOrder] = true;
    }

    public bool AllFinished(bool pReset = true) {
        for (int a = 0; a < marksResults.Length; a++) {
            if (!marksResults[a]) {
                return false;
            }
        }

        // Clearing happens only when every flag is set, so a false return leaves progress
        // untouched.
        if (pReset) {
            AllReset();
        }

        return true;
    }

    public void AllReset() {
        for (int a = 0; a < marksResults.Length; a++) {
            marksResults[a] = false;
        }
    }
}
