/*
 * Drops a chest of gold near the target tile and fades it in. The action itself serves as the fade
 * animation: it plays itself on the action's sequence and reports finished once the chest's sprite
 * is fully opaque.
 */
using UnityEngine;
using System.Collections;
using RalteNex;

public class ActionChest : CreatureAction, IAnimation
{
    public Chest chestPrototype;
    public int coinsMin = 1;
    public int coinsMax = 1;
    public bool coinsCountAbsolute;

    private bool _finishedAnimating;
    private IPPOpaque _opaque;

    bool IAnimation.isFinished { get { return _finishedAnimating; } }
    string IAnimation.currentEvent { get { return null; } }

    void IAnimation.SetAnimationSequence(AnimationSequence animationSequence) { }
    void IAnimation.SetOwner(CreatureStack owner) { }
    void IAnimation.SetTarget(FieldTile tile) { }
    void IAnimation.ReleaseAnimationSequence(AnimationSequence animationSequence) { }
    /// <summary>
    /// Playing starts the fade coroutine; isFinished becomes true when it ends.
    /// </summary>
    void IAnimation.Play() { StartCoroutine("AnimateOpacity"); }
    void IAnimation.Stop() { }

    /// <summary>
    /// A roll of zero or fewer coins places nothing.
    /// </summary>
    public override void Apply()
    {
        int coins = GetCoins();
        if (coins <= 0) return;

        FieldTile t = targetTile;
        // When the target tile can't take the chest, a breadth-first search over the tiles each
        // FieldTile enumerates finds the nearest tile that can. Passability is not checked along
        // the way.
        if (!t.IsFreeFor(chestPrototype))
        {
            UtilityMap map = SingletonBehaviour<BattleScene>.current.AcquireUtilityMap();
            map.map[t.tileX, t.tileY].marked = true;
            map.queue.Enqueue(t.index);

            FieldTile[,] tiles = SingletonBehaviour<BattleScene>.current.field.tiles;
            bool found = false;
            while (!found && map.queue.Count > 0)
            {
                IntVector2 mt = map.queue.Dequeue();
                FieldTile mf = tiles[mt.x, mt.y];
                foreach (FieldTile tt in mf)
                {
                    if (map.map[tt.tileX, tt.tileY].marked) continue;

                    if (tt.IsFreeFor(chestPrototype))
                    {
                        t = tt; found = true; break;
                    }

                    map.map[tt.tileX, tt.tileY].marked = true;
                    map.queue.Enqueue(tt.index);
                }
            }

            SingletonBehaviour<BattleScene>.current.ReleaseUtilityMap(map);
        }
        // If no tile was found, the action gives up without a chest.
        if (!t.IsFreeFor(chestPrototype)) return;

        Chest c = (Chest)Instantiate(chestPrototype);
        c.rewards = new BattleReward[] { new BattleReward() { gold = coins } };
        // A failed placement destroys the new chest.
        if (!SingletonBehaviour<BattleScene>.current.PlaceObject(c, t))
        {
            Destroy(c.gameObject);
            return;
        }
        else
        {
            // The chest starts fully transparent before the fade plays.
            _opaque = c.sprite;
            _opaque.opacity = 0.0f;
            _finishedAnimating = false;
            animationSequence.Play(this, null, null);
        }
    }

    /// <summary>
    /// Random.Range on integers excludes its upper bound, hence the + 1. With an owner and relative
    /// counting, each creature of the starting count rolls once, but only the first ten are rolled
    /// on their own. With a start count of 25, ten rolls are summed, plus 15 times one more roll.
    /// Otherwise a single roll is returned.
    /// </summary>
    private int GetCoins()
    {
        if (owner != null && !coinsCountAbsolute)
        {
            int maxTicks = owner.startCount;
            int sum = 0;
            for (int i = 0; i < 10 && maxTicks > 0; ++i, --maxTicks)
                sum += Random.Range(coinsMin, coinsMax + 1);
            return sum + maxTicks * Random.Range(coinsMin, coinsMax + 1);
        }
        return Random.Range(coinsMin, coinsMax + 1);
    }

    /// <summary>
    /// Waits at least one frame and until textures finish loading, then raises opacity by 2 per
    /// second, which takes half a second.
    /// </summary>
    private IEnumerator AnimateOpacity()
    {
        do
        {
            yield return null;
        } while (GlobalSingletonBehaviour<PPTextureManager>.current.isLoading);
        float step = 2.0f;
        while (_opaque.opacity < 1.0f)
        {
            yield return null;
            _opaque.opacity += step * Time.deltaTime;
        }
        _opaque = null;
        _finishedAnimating = true;
    }

    public override bool CanRetaliate()
    {
        return false;
    }

    public override bool CanProvokeRetaliation()
    {
        return false;
    }

    public override int GetDistanceToAct(FieldTile tile, out FieldTile from)
    {
        from = owner != null ? owner.tile : null;
        return 0;
    }
}
