/*
 * Keeps damage-label positions on screen, oldest first, to test a new label for overlap. Also
 * holds a mode value that is 0 or 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyDamageValue
{
    /// <summary>
    /// 随机伤害ui播放模式(碰撞检测)
    /// 0 ~ 1
    /// </summary>
    int _intEnemyDamageCount;

    /// <summary>
    /// 伤害排列
    /// </summary>
    List<Vector2> _enemyDamagePosList = new List<Vector2>();

    public void Init()
    {
        // Random.Range with ints excludes the upper bound, so this picks 0 or 1.
        this._intEnemyDamageCount = Random.Range(0, 2);
    }

    public void AddPos(Vector2 pos)
    {
        this._enemyDamagePosList.Add(pos);
    }

    public void PopHeight()
    {
        if (_enemyDamagePosList.Count > 0)
        {
            // Removes the oldest position. An empty list is left unchanged.
            _enemyDamagePosList.RemoveAt(0);
        }
    }

    public bool EnemyDamageUIOverlap(Vector2 pos)
    {
        for (int i = 0; i < _enemyDamagePosList.Count; i++)
        {
            // Positions closer than 100 units (squared distance 10000) count as overlapping.
            if ((_enemyDamagePosList[i] - pos).sqrMagnitude < 10000)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 伤害模式切换
    /// </summary>
    public void AddCount()
    {
        this._intEnemyDamageCount = (this._intEnemyDamageCount + 1) % 2;
    }

    /// <summary>
    /// 获取当前伤害的模式
    /// </summary>
    /// <returns></returns>
    public int CheckCount()
    {
        return this._intEnemyDamageCount;
    }
}
