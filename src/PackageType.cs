/// <summary>
/// 发布包类型
/// </summary>
public enum PackageType
{
    正常包,
    安卓上架版
}
