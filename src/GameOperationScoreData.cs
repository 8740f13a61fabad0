/*
 * Pairs an operation's success flag with its score; both are set in the constructor and remain
 * writable.
 */
using UnityEngine;

public class GameOperationScoreData {
    public GameOperationScoreData(bool pResult, int pScore) {
        targetOperationResult = pResult;
        targetScoreValue = pScore;
	}

    public bool targetOperationResult {
        get;
        set;
    }

    public int targetScoreValue {
        get;
        set;
    }
}
