/*
 * Draws random chest rewards from a weighted table of character pieces and tools. The table is
 * built lazily, with one puzzle entry per character not yet owned, weighted by its drop weight,
 * and one entry per tool config. It is dropped whenever a character is composed, so the next draw
 * rebuilds it without that character.
 */
using MS.CommonUtils;
using UnityEngine;

public class RewardCalculator {
    
    public class RandomRewardElement {
        public AppConfig.RewardType type;
        public string nameID;
    }

    static RandomPie<RandomRewardElement> _randomPie;

    static RewardCalculator() {
        // Clearing the cached table here stops a newly composed character from dropping more
        // pieces.
        AppData.onCharacterComposed += name => _randomPie = null;
    }

    static RandomPie<RandomRewardElement> randomPie {
        get {
            if (_randomPie == null) {
                var pie = new RandomPie<RandomRewardElement>();
                for (var i = 0; i < AppConfig.characterCount; i++) {
                    var charaConf = AppConfig.GetCharacterConfig(i);
                    if (AppData.IsOwnCharacter(charaConf.name)) continue;
                    pie.Add(new RandomRewardElement(){type = AppConfig.RewardType.Puzzle, nameID = charaConf.name}, charaConf.puzzleDropWeight);
                }

                for (var i = 0; i < ToolConfigs.Count; i++) {
                    var toolConfig = ToolConfigs.GetConfig(i);
                    pie.Add(new RandomRewardElement(){type = AppConfig.RewardType.Tool, nameID = toolConfig.toolName}, toolConfig.dropWeight);
                }

                _randomPie = pie;
            }
            
            return _randomPie;
        }
    }

    /// <summary>
    /// Every reward is a single item; the drawn type decides whether the name goes into puzzleID or
    /// toolName.
    /// </summary>
    static AppConfig.RewardInfo CalculateRandomReward() {
        var randomElem = randomPie.Random();

        if (randomElem.type == AppConfig.RewardType.Puzzle) {
            return new AppConfig.RewardInfo() {
                type = randomElem.type, puzzleID = randomElem.nameID, count = 1,
            };
        }
        
        if (randomElem.type == AppConfig.RewardType.Tool) {
            return new AppConfig.RewardInfo() {
                type = randomElem.type, toolName = randomElem.nameID, count = 1,
            };
        }
        
        return new AppConfig.RewardInfo() {
            type = randomElem.type, count = 1,
        };
    }

    public static System.Collections.Generic.List<AppConfig.RewardInfo> GetChapterChestRewards(int chapterIndex, int chestIndex) {
        var ret = new System.Collections.Generic.List<AppConfig.RewardInfo>();
        // Chest i yields i + 2 draws, so the first chest gives 2 rewards and the third gives 4.
        for (var i = 0; i < chestIndex + 2; i++) {
            ret.Add(CalculateRandomReward());
        }
        return ret;
    }
}
