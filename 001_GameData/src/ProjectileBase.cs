/*
 * Base projectile whose show, hide and hiding state do nothing.
 */
using UnityEngine;

public class ProjectileBase : MonoBehaviour
{
	public virtual void Show() {}
	public virtual void Hide() {}
	public virtual bool isHiding { get { return false; } }
}
