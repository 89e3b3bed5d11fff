/*
 * Records one customer application: identifiers, category, applicant details, requested
 * replacement details, repair and report information, SMS recipient data, status tracking and
 * attached uploads. Each current applicant field such as CLIENT_NAME, ADDRESS or TAX_NO has a NEW_
 * counterpart, so one object carries both the old and the requested values. CustomUploadList holds
 * CustomUploadEntity items, which carry their own TASK_ID and BATCH_ID keys matching the fields
 * here.
 */
using System;
using System.Collections.Generic;

namespace GaltaTix.Entity
{
    /// <summary>
    /// 用水客户信息表
    /// </summary>
    public class CustomApplyEntity : BaseEntity
    {
        /// <summary>
        /// A Guid is a value type, so an unset TASK_ID reads as Guid.Empty, not null.
        /// </summary>
        public Guid TASK_ID { get; set; }
        /// <summary>
        /// 申请编号
        /// </summary>
        public string TASK_NO { get; set; }
        

        public string PROJECT_NAME { get; set; }

        /// <summary>
        /// 申请类型：1.抄表 2.报修
        /// </summary>
        public int CATEGORY_ID { get; set; }

        /// <summary>
        /// Non-nullable, so an application built without a date reads as DateTime.MinValue.
        /// </summary>
        public DateTime APPLY_DATE { get; set; }

        /// <summary>
        /// Defaults to 0 when not set, as does MAST_CLIENT_NO.
        /// </summary>
        public int CLIENT_NO { get; set; }

        public string CLIENT_NAME { get; set; }

        public string ADDRESS { get; set; }

        public string ID_CARD_TYPE { get; set; }

        public string ID_CARD { get; set; }

        public string TEL { get; set; }

        public string MOBILE { get; set; }

        public string RELATION { get; set; }

        public int MAST_CLIENT_NO { get; set; }

        public string TAX_NO { get; set; }

        /// <summary>
        /// 提交时获取表阶梯
        /// </summary>
        public int LADDER_NUM { get; set; }

        /// <summary>
        /// NEW_ fields are independent of their current counterparts; assigning one neither copies
        /// nor compares the other.
        /// </summary>
        public string NEW_CLIENT_NAME { get; set; }

        /// <summary>
        /// 联系地址
        /// </summary>
        public string NEW_ADDRESS { get; set; }

        public string NEW_ID_CARD_TYPE { get; set; }

        public string NEW_ID_CARD { get; set; }

        public string NEW_TEL { get; set; }

        public string NEW_MOBILE { get; set; }

        public string NEW_RELATION { get; set; }

        public string NEW_TAX_NO { get; set; }

        /// <summary>
        /// Pairs with LADDER_NUM; both default to 0.
        /// </summary>
        public int NEW_LADDER_NUM { get; set; }

        public string REASON { get; set; }

        public string REPAIR_TYPE { get; set; }

        public string REPORT_TYPE { get; set; }

        public string CHECK_METER_TYPE { get; set; }

        public string APPLY_TYPE { get; set; }

        public string REPAIR_REASON { get; set; }

        public string Suggestion { get; set; }

        public string REQUIRE { get; set; }

        public string REMARK { get; set; }

        public string REMARK2 { get; set; }

        public string REMARK3 { get; set; }

        /// <summary>
        /// 所属小区-小区ID
        /// </summary>
        public string REMARK4 { get; set; }

        /// <summary>
        /// 小区名称
        /// </summary>
        public string REMARK5 { get; set; }

        /// <summary>
        /// 门牌号
        /// </summary>
        public string REMARK6 { get; set; }

        /// <summary>
        /// 用户申请短信接收人姓名
        /// </summary>
        public string CREATE_NAME { get; set; }

        /// <summary>
        /// 用户申请短信接收人身份证号
        /// </summary>
        public string CREATE_ID_CARD { get; set; }

        /// <summary>
        /// 用户申请短信接收人手机号码
        /// </summary>
        public string CREATE_MOBILE { get; set; }

        /// <summary>
        /// 数据来源
        /// </summary>
        public string DATA_SOURCE { get; set; }

        /// <summary>
        /// 抄表延伸字段
        /// </summary>
        public string SOURCE_ID { get; set; }

        /// <summary>
        /// 0.未受理 1.确认受理 2.已结算 -1.取消受理
        /// </summary>
        public int APPLY_STATUS { get; set; }

        /// <summary>
        /// STATUS_DATE, STAFF_ID and STATUS_REASON sit beside APPLY_STATUS as plain properties, so
        /// changing the status updates none of them.
        /// </summary>
        public DateTime STATUS_DATE { get; set; }

        public int STAFF_ID { get; set; }

        public string STATUS_REASON { get; set; }

        public bool IS_DEL { get; set; }

        /// <summary>
        /// API接口分类
        /// </summary>
        public string API_URL { get; set; }

        /// <summary>
        /// 是否发送短信
        /// </summary>
        public bool IS_SEND_SMS { get; set; }

        /// <summary>
        /// 微信公众号OpenId
        /// </summary>
        public string OPEN_ID { get; set; }

        /// <summary>
        /// 批量申请编号
        /// </summary>
        public string BATCH_ID { get; set; }

        /// <summary>
        /// Stored alongside CATEGORY_ID; nothing in this class keeps the name and the ID
        /// consistent.
        /// </summary>
        public string CATEGORY_NAME { get; set; }

        /// <summary>
        /// Not initialized, so it stays null until a caller assigns a sequence.
        /// </summary>
        public IEnumerable<CustomUploadEntity> CustomUploadList { get; set; }

        public int SUM_NUM { get; set; }
    }
}
