namespace Lanvalor.SS2_Win.Common
{
    /// <summary>
    /// LogUtilのログ出力拡張メソッドを使用するクラスが実装するマーカーインターフェース
    /// </summary>
    public interface ILogEnabled
    {
    }
}
