/*
 * Records one short message tied to a category and task, with sender and receiver numbers, send
 * time, message class, content and creation time.
 */
using System;

namespace GaltaTix.Entity
{
    public class ShortMsgEntity
    {
        public int CATEGORY_ID { get; set; }

        public string CATEGORY_NAME { get; set; }

        public string TASK_NO { get; set; }

        public int TASKING_ID { get; set; }

        public string SENDER_NO { get; set; }

        public DateTime SENDER_TIME { get; set; }

        public string RECEIVER_NO { get; set; }

        public string MSG_CLASS { get; set; }

        public string MSG_CONTENT { get; set; }

        public DateTime CREATE_TIME { get; set; }
    }
}
