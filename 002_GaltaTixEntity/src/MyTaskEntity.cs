/*
 * Summarizes one task step: task number, sender and receiver with their times, signing and status
 * codes, title, description, level, activity names, creation time and alert level.
 */
using System;

namespace GaltaTix.Entity
{
    public class MyTaskEntity
    {
        /// <summary>
        /// 申请编号
        /// </summary>
        public string TASK_NO { get; set; }

        /// <summary>
        /// 发送员工姓名
        /// </summary>
        public string SENDER_NAME { get; set; }

        public DateTime SENDER_TIME { get; set; }

        /// <summary>
        /// RECEIVE_ID and RECEIVE_TIME are nullable, so an unreceived step can hold null, while
        /// SENDER_TIME and COMPLETE_TIME always hold a value, DateTime.MinValue when unset.
        /// </summary>
        public int? RECEIVE_ID { get; set; }

        /// <summary>
        /// 接收员工姓名
        /// </summary>
        public string RECEIVE_NAME { get; set; }

        public DateTime? RECEIVE_TIME { get; set; }

        public DateTime COMPLETE_TIME { get; set; }

        public bool IS_SIGN { get; set; }

        public int ACT_STATUS { get; set; }

        public string TASK_TITLE { get; set; }

        public string TASK_DESC { get; set; }

        public int TASK_STATUS { get; set; }

        public int TASK_LEVEL { get; set; }

        public string ACT_NAMES { get; set; }

        public string ACT_NAME { get; set; }

        public DateTime CREATE_TIME { get; set; }

        public int ALERT_LEVEL { get; set; }
    }
}
