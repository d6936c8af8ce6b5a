/*
 * A placeable that, when activated, plays its open animation and sound and grants its rewards if
 * the activator is on the player side. It pops a coin indicator for each reward with gold, then
 * fades out and removes itself from the tile and the scene. The open sound is requested in Awake
 * and released in OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class Chest : Activatable {
    public PPSprite sprite;
    [PPSpriteProperty("@sprite")]
    public string openedAnimation;
    [PPSoundAlias]
    public string openSound;
    public float visualHeight; // height of "center of mass" (for gold indicator and distance computation)

    private PPSound _openSound;
    public BattleReward[] rewards;
 
    protected override bool canBePassedThrough {
        get {
            return false;
        }
    }

    public override IEnumerator Activate(AnimationSequence animationSequence, CreatureStack activator) {
        sprite.Play(openedAnimation);

        PPSoundManager.current.PlaySound(_openSound);

        if (rewards != null) {
            foreach (var r in rewards) {
                // Rewards reach the battle only for the player's side, but coin indicators appear
                // for any activator.
                if (activator.player.side == PlayerSide.Player) {
                    BattleScene.current.AddReward(r);
                }

                if (r.gold > 0) {
                    // Expects the indicator prefab's first child to hold the PPTextLabel and its
                    // root to hold a FieldTileIndicator.
                    var g = (GameObject)Instantiate(Resources.Load("Indicators/CoinsIndicator"));
                    g.transform.GetChild(0).GetComponent<PPTextLabel>().text = r.gold.ToString();
                    tile.AddIndicator(g.GetComponent<FieldTileIndicator>(), visualHeight);
                }
            }
        }

        CheckAchievements();

        // A chest that already starts on its opened sprite waits only 0.2 s before fading;
        // otherwise it waits 1 s.
        if (sprite.startSprite == openedAnimation) {
            yield return new WaitForSeconds(0.2f);
        } else {
            yield return new WaitForSeconds(1.0f);
        }

        // Opacity is 2 × the remaining time, so it starts at 1 and falls linearly over 0.5 s; for
        // example, 0.25 s left gives 0.5.
        float time = 0.5f;
        while (time > 0.0f) {
            sprite.opacity = 2.0f * time;
            yield return null;
            time -= Time.deltaTime;
        }
        sprite.opacity = 0;

        // The chest is detached from its tile before it is destroyed.
        tile.DetachPlaceable(this);
        Destroy(gameObject);
    }

    /// <summary>
    /// Virtual, so a subclass can replace the achievement that opening counts toward.
    /// </summary>
    protected virtual void CheckAchievements() {
        AchievmentHelper.PickChest();
    }

    private void Awake() {
        _openSound = PPSoundManager.current.RequestSound(openSound);
    }

    private void OnDestroy() {
        PPSoundManager.current.ReleaseSound(_openSound);
        _openSound = null;
    }

    private void OnDrawGizmos() {
        Vector3 p = transform.position;
        Gizmos.DrawLine(p + new Vector3(-10.0f, visualHeight, 0.0f), p + new Vector3(10, visualHeight, 0.0f));
    }
}
