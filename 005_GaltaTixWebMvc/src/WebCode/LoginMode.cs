namespace GaltaTix.WebCode
{
    /// <summary>
    /// 登录验证模式(Ignore 跳过验证,其余都要求已登录)
    /// </summary>
    public enum LoginMode
    {
        Enforce,
        Ignore,
        Operator
    }

    /// <summary>
    /// 页面权限验证模式
    /// </summary>
    public enum PermissionMode
    {
        Enforce,
        Ignore
    }
}
