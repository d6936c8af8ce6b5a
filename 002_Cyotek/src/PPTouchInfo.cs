/*
 * Gives each listener of one pointer its own PPTouchInfo handle over a single shared PPTouchData
 * record, and both kinds come from static pools. Init from a Touch, or InitMouse, starts a record
 * with one holder. Retain and RetainExclusive add handles to the same record and raise its count.
 * Release gives a handle back, and when the last holder leaves, the record is reset and pooled.
 * While an exclusive holder is set, every other handle reports Canceled.
 */
using System.Collections.Generic;
using UnityEngine;
using Cyotek.Drawing.BitmapFont;

public class PPTouchInfo
{
	internal PPTouchData Data;
	private PPTouchState? overridenPhase;

	public Vector2 ScreenPosition => Data.ScreenPosition;

	public Vector2 ScreenOrigin => Data.ScreenOrigin;

	public Vector2 Position => Data.Position;

	public Vector2 Origin => Data.Origin;

	/// <summary>
	/// Every handle except the exclusive one reads Canceled, whatever the shared State holds.
	/// Without an exclusive holder, all handles read the same state.
	/// </summary>
	public PPTouchState State => Data.Exclusive != null && Data.Exclusive != this? PPTouchState.Canceled : Data.State;


	public bool IsRetainedExclusive => Data.Exclusive != null;

	public bool IsExclusive => Data.Exclusive == this;

	private static readonly Stack<PPTouchInfo> touchInfoPool = new Stack<PPTouchInfo>();

	public PPTouchInfo()
	{

	}

	/// <summary>
	/// You probably need this when passing the touch info in delegate and the caller of the delegate assert its state whether it need to be retained.
	/// This method will check if it had already been retained exclusively, and will be ignored and return null.
	/// </summary>
	public PPTouchInfo Retain()
	{
		// Returns null once any holder has claimed exclusivity, so callers must check the result.
		// Otherwise the new handle shares this Data and the count rises by one.
		return IsRetainedExclusive ? null : Init(this);
	}

	/// <summary>
	/// Marks the new handle it returns as the Exclusive one, so every other handle reads Canceled.
	/// </summary>
	/// <returns>The exclusive.</returns>
	public PPTouchInfo RetainExclusive()
	{
		if (IsRetainedExclusive) return null;
		PPTouchInfo t = Init(this);
		t.Data.Exclusive = t;
		return t;
	}

	/// <summary>
	/// Only used when you havent retained most of the information yet.
	/// </summary>
    /// <return>Whether the exclusive state had been successfully applied. Will return false if it had been retained exclusively.</return>
	public bool UpgradeToExclusive()
	{
		if (IsRetainedExclusive) return false;
		Data.Exclusive = this;
		return true;
	}

	public void Release()
	{
		Data.RetainCount--;
		Data.Infos.Remove(this);
		touchInfoPool.Push(this);
		// Dropping this handle's exclusive claim lets the remaining holders read the shared State
		// again instead of Canceled.
		if (Data.Exclusive == this) Data.Exclusive = null;
		// Only the last holder returns the shared record. With two holders at count 2, the first
		// Release leaves the record live and the second pools it.
		if(Data.RetainCount == 0) Data.Release();
        Data = null;
	}

    internal static PPTouchInfo Init(Touch t)
	{
		// Reuses a pooled handle when one is available and starts a fresh record at count 1 in
		// Began state, with the handle registered in Infos.
		PPTouchInfo info = touchInfoPool.Count > 0 ? touchInfoPool.Pop() : new PPTouchInfo();
		info.Data = PPTouchData.New();
		info.Data.FingerId = t.fingerId;
		info.Data.RetainCount = 1;
		info.Data.State = PPTouchState.Began;
		info.Data.Infos.Add(info);
		return info;
	}

    internal static PPTouchInfo InitMouse(int fingerId)
	{
		PPTouchInfo info = touchInfoPool.Count > 0 ? touchInfoPool.Pop() : new PPTouchInfo();
		info.Data = PPTouchData.New();
		info.Data.FingerId = fingerId;
		info.Data.RetainCount = 1;
		info.Data.State = PPTouchState.Began;
		info.Data.Infos.Add(info);
		return info;
	}

	internal static PPTouchInfo Init(PPTouchInfo t)
	{
		PPTouchInfo info = touchInfoPool.Count > 0 ? touchInfoPool.Pop() : new PPTouchInfo();
		info.Data = t.Data;
		info.Data.RetainCount++;
		info.Data.Infos.Add(info);
		return info;
	}
}

internal class PPTouchData
{
	public Vector2 ScreenPosition;
	public Vector2 ScreenOrigin;
	public Vector2 Position;
	public Vector2 Origin;
	public PPTouchState State;
	public int FingerId;
	public PPTouchLayer Layer;
	public bool Detached = false;
	public int RetainCount;
	public PPTouchInfo Exclusive;
	public List<PPTouchInfo> Infos = new List<PPTouchInfo>();

	private static readonly Stack<PPTouchData> touchDataPool = new Stack<PPTouchData>();

	public static PPTouchData New()
	{
		return touchDataPool.Count > 0 ? touchDataPool.Pop() : new PPTouchData();		
	}

	/// <summary>
	/// Resets only the holder bookkeeping, exclusivity, layer and detached flag before pooling.
	/// Init overwrites State and FingerId when the record is reused.
	/// </summary>
	public void Release()
	{
		Infos.Clear();
		RetainCount = 0;
		Detached = false;
		Exclusive = null;
		Layer = null;
		touchDataPool.Push(this);
	}
}
