/*
 * Base for behaviour scripts attached to a creature. Configure must run first, because it caches
 * the stack and creature that the other hooks use. OnInitialize and OnNewTurn do nothing by
 * default, and OnDeath returns no coroutine.
 */
using System.Collections;
using UnityEngine;


public abstract class CreatureScript : MonoBehaviour
{
    // Модификаторы поведения существ.
    // Не являются специальными действиями, так как не требуют взаимодействия со стороны
    // управляющего стороной игрока.
    // Пример - AI для меток (ActionOnCreatureDeath)

    public CreatureStack stack { get; protected set; }
    public Creature creature { get; protected set; }

    public virtual void Configure(CreatureStack stack)
    {
        this.stack = stack;
        this.creature = stack.creature;
    }

    public virtual void OnInitialize()
    {
    }

    public virtual void OnNewTurn()
    {
    }

    public virtual IEnumerator OnDeath(CreatureStack killer, Player killerPlayer)
    {
        return null;
    }
}
