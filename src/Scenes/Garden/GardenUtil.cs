/*
 * Picks a weighted random index: it draws a number from 1 to the weight total and walks the list,
 * subtracting weights until one covers it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Scenes.Garden {
public static class GardenUtil {
    public static int RandomIndex(IEnumerable<int> weights) {
        return RandomIndex(weights.ToList());
    }
    public static int RandomIndex(List<int> weights) {
        // Weights [20,20,20] with draw 45 go 45, 25, 5 and give index 2; an empty or all-zero list
        // logs an error and returns 0.
        var shareCnt = UnityEngine.Random.Range(1, weights.Sum() + 1);
        var refIndex = -1;
        for (int index = 0; index < weights.Count; index++) {
            if (weights[index] >= shareCnt) {
                refIndex = index;
                break;
            }
            shareCnt -= weights[index];
        }
        if (refIndex == -1) {
            Debug.LogError("GetRandomIndex, refIndex = -1");
            refIndex = 0;
        }
        return refIndex;
    }
}
}
