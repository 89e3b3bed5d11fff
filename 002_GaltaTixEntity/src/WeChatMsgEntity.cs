namespace GaltaTix.Entity
{
    /// <summary>
    /// Messaging-app notice; MSG_TYPE picks which KEYWORD fields apply.
    /// </summary>
    public class WeChatMsgEntity
    {
        public string OPEN_ID { get; set; }

        /// <summary>
        /// 消息类型:1.业务完结提醒 4.账户变更
        /// </summary>
        public string MSG_TYPE { get; set; }

        public string LINK_URL { get; set; }

        public string FIRST { get; set; }

        public string REMARK { get; set; }

        /// <summary>
        /// 业务完结提醒
        /// 申请单编号
        /// </summary>
        public string KEYWORD1 { get; set; }

        /// <summary>
        /// 申请类型
        /// </summary>
        public string KEYWORD2 { get; set; }

        /// <summary>
        /// 完成时间
        /// </summary>
        public string KEYWORD3 { get; set; }

        /// <summary>
        /// 办理结果
        /// </summary>
        public string KEYWORD4 { get; set; }

        /// <summary>
        /// 金额变化
        /// </summary>
        public string KEYWORD5 { get; set; }

        /// <summary>
        /// 变更时间
        /// </summary>
        public string KEYWORD6 { get; set; }
    }
}
