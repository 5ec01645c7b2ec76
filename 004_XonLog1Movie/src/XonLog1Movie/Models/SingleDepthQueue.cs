/*
 * A one-slot, thread-safe holder. Set overwrites any held value, so the latest value wins; TryGet
 * reads without removing, and TryGetAndClear takes the value and empties the slot. Every member
 * works under one private lock, and emptiness is tracked with its own flag rather than by
 * inspecting the value.
 */
namespace Lanvalor.SS2_Win.Models
{
  /// <summary>
  /// データ入力を１つだけ保持する、スレッド安全性を提供する待ち行列を表わします。
  /// </summary>
  /// <typeparam name="T">格納するデータの型。</typeparam>
  public class SingleDepthQueue<T>
  {
    /// <summary>
    /// A separate flag lets a stored null or 0 count as present.
    /// </summary>
    private bool _isEmpty;

    private T _value;

    private readonly object _lockObj = new object();

    public SingleDepthQueue()
    {
      this._isEmpty = true;
    }

    public SingleDepthQueue(T value)
    {
      this._isEmpty = false;
      this._value = value;
    }

    /// <summary>
    /// 待ち行列が空かどうかを取得します。
    /// </summary>
    public bool IsEmpty
    {
      get {
        lock(this._lockObj) {
          return this._isEmpty;
        }
      }
    }

    /// <summary>
    /// データを破棄して待ち行列を空にします。
    /// </summary>
    public void Clear()
    {
      lock(this._lockObj) {
        this._isEmpty = true;
        // Resetting the value to default releases any reference the slot held.
        this._value = default(T);
      }
    }

    /// <summary>
    /// 指定したデータを設定します。
    /// </summary>
    /// <param name="value">設定するデータ。</param>
    public void Set(T value)
    {
      lock(this._lockObj) {
        this._isEmpty = false;
        // Any earlier value is discarded without being read.
        this._value = value;
      }
    }

    /// <summary>
    /// 設定されているデータを取得します。
    /// </summary>
    /// <param name="value">設定されているデータ。未設定である場合は変更なし。</param>
    /// <returns>取得に成功したかどうか。</returns>
    public bool TryGet(ref T value)
    {
      lock(this._lockObj) {
        if(this._isEmpty) {
          return false;
        }
        // On a false return the ref argument is left untouched, so callers should start with a
        // usable default.
        value = this._value;
        return true;
      }
    }

    /// <summary>
    /// 設定されているデータを取得し、待ち行列を空にします。
    /// </summary>
    /// <param name="value">設定されているデータ。未設定である場合は変更なし。</param>
    /// <returns>取得に成功したかどうか。</returns>
    public bool TryGetAndClear(ref T value)
    {
      lock(this._lockObj) {
        if(this._isEmpty) {
          return false;
        }
        // The read and the clear happen under one lock, so two consumers cannot both receive the
        // same value.
        value = this._value;
        this._isEmpty = true;
        this._value = default(T);
        return true;
      }
    }
  }
}
