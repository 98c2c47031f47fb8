/*
 * Holds display switches and counters for a memory and frame-rate readout, with a static instance
 * slot; it also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MemoryStats : MonoBehaviour
{
	public bool show = true;				// 表示するかどうか
	public bool showFPS = false;			// FPSを表示するかどうか
	public bool showInEditor = false;		// 開発中に表示するかどうか
	public bool showServerTime = true;		// サーバータイムを表示するかどうか

	private float lastAllocSet = -9999f;
	private int lastAllocMemory;
	private int allocMem;
	private float lastCollect = 0;
	private float lastCollectNum = 0;
	private float delta = 0;
	private float lastDeltaTime = 0f;
	private int allocRate = 0;
	private int collectAlloc = 0;
	private int peakAlloc = 0;
	private int frameCount = 0;
	private float fpsPrevTime = 0.0f;
	private float fps = 0.0f;

	public static MemoryStats s_inst = null;

	//単位を KiB とした時、1,000 を超えたら M を使う
	const double KiB = 1024.0;
	/// <summary>
	/// Byte divisors: 2,097,152 bytes divided by MiB gives 2.
	/// </summary>
	const double MiB = 1024.0 * 1024.0;
}
