// The battle's rules: a level's waves from its LevelSave.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    static UnitStats Enemy(int id, float hp, float damage, float attackSpeed)
    {
        var stats = new GameObject("enemy" + id).AddComponent<UnitStats>();
        stats.uID = id;
        stats.unitHP = hp;
        stats.damage = damage;
        stats.attackSpeed = attackSpeed;
        return stats;
    }

    [Fact]
    public void WavesComeFromTheLevelSavesPrioritiesWithinItsStrength()
    {
        Engine.Reset();
        Debug.Enabled = false;
        Random.InitState(7);
        var us = new List<UnitStats> { Enemy(0, 10, 2, 15), Enemy(1, 100, 20, 15), Enemy(2, 12, 2, 15) };
        var level = new GameObject("DataBase").AddComponent<Level>();
        level.levelStartRest = 10;
        level.restTime = 5;
        var priorities = new int[23];
        priorities[0] = 2;
        priorities[1] = 1;
        level.ReInit(new LevelSave { maxStr = 200, levelDuration = 150, priorities = priorities }, us);

        Assert.True(level.waveReady);
        Assert.NotEmpty(level.data);
        // Enemy 1 (strength 1000) is stronger than the first wave (22); enemy 2 has no priority.
        Assert.All(level.data, m => Assert.Equal(0f, m.x));
        Assert.All(level.data, m => Assert.InRange(m.y, 0f, 4f));
        Assert.All(level.data, m => Assert.InRange(m.z, 10f, 10f + 30f));
        Assert.True(level.data.Select(m => m.z).SequenceEqual(level.data.Select(m => m.z).OrderBy(z => z)));
    }
}
