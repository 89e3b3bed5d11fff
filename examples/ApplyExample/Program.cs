/*
 * Runs one citizen application through the library from the console and prints the result of each
 * step. It builds the apply, upload and category services, each over its SQL Server provider. It
 * then takes a task number, stores a temporary upload under a new batch id, and commits an
 * application that carries that batch id and the caller's open id. Next it prints the caller's
 * applications and unread count and the committed application's uploads, revokes the application
 * and prints the list again. It ends with the WeChat index groups.
 */
using System;
using GaltaTix.DBProvider.SQLServer;
using GaltaTix.Entity;
using GaltaTix.IService;
using GaltaTix.Service;

namespace ApplyExample
{
    /// <summary>
    /// 调用示例:微信前端如何用本库办理一次市民申请(申请编号、临时上传、提交、我的申请与未读数、撤回),
    /// 以及取微信首页数据。
    /// 用法: ApplyExample.exe openId categoryId clientName uploadFile
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Fewer than four arguments print the usage line and end with exit code 2. Arguments
            // past the fourth are ignored.
            if (args.Length < 4)
            {
                Console.WriteLine("usage: ApplyExample.exe openId categoryId clientName uploadFile");
                return 2;
            }
            string openId = args[0], clientName = args[2], uploadFile = args[3];
            // A category id that is not an integer makes int.Parse throw, which ends the program
            // with an unhandled exception.
            int categoryId = int.Parse(args[1]);

            ICustomApplyService applyService = new CustomApplyService(new CustomApplyProvider());
            ICustomUploadService uploadService = new CustomUploadService(new CustomUploadProvider());
            ICategoryService categoryService = new CategoryService(new CategoryProvider());

            string taskNo = applyService.GetTaskNo();
            Console.WriteLine("GetTaskNo: {0}", taskNo);

            // The "N" format gives 32 hex digits without hyphens, and the same value goes on the
            // upload and on the application below.
            string batchId = Guid.NewGuid().ToString("N");
            int uploadId = uploadService.InsertTempFile(new CustomUploadEntity { BATCH_ID = batchId, FILE_NAME = System.IO.Path.GetFileName(uploadFile), UPLOAD_FILE = uploadFile });
            Console.WriteLine("InsertTempFile: UPLOAD_ID={0} BATCH_ID={1}", uploadId, batchId);

            var apply = new CustomApplyEntity
            {
                TASK_ID = Guid.NewGuid(), TASK_NO = taskNo, CATEGORY_ID = categoryId, PROJECT_NAME = clientName,
                CLIENT_NAME = clientName, SOURCE_ID = openId, DATA_SOURCE = "WECHAT", BATCH_ID = batchId,
                APPLY_DATE = DateTime.Now, STATUS_DATE = DateTime.Now,
            };
            ErrorResultEntity result = applyService.CommitApply(apply);
            Console.WriteLine("CommitApply: errCode={0} errMsg={1}", result.errCode, result.errMsg);

            PrintMyApplies(applyService, openId, categoryId);
            // TASK_ID.ToString() uses the default hyphenated Guid format, and the same string
            // identifies the application to RevokeMyApply.
            foreach (CustomUploadEntity upload in applyService.GetMyApplyEntity(apply.TASK_ID.ToString()).CustomUploadList)
                Console.WriteLine("GetMyApplyEntity upload: UPLOAD_ID={0} TASK_ID={1} UPLOAD_FILE={2}", upload.UPLOAD_ID, upload.TASK_ID, upload.UPLOAD_FILE);

            applyService.RevokeMyApply(apply.TASK_ID.ToString());
            Console.WriteLine("RevokeMyApply: {0}", apply.TASK_ID);
            PrintMyApplies(applyService, openId, categoryId);

            foreach (IndexJsEntity group in categoryService.GetWeChatIndexData())
            {
                Console.WriteLine("GetWeChatIndexData: {0}", group.title);
                foreach (IndexJsItems item in group.items)
                    Console.WriteLine("    {0} {1}", item.prop, item.path);
            }
            // The exit code is 0 whatever errCode CommitApply returned.
            return 0;
        }

        static void PrintMyApplies(ICustomApplyService applyService, string openId, int categoryId)
        {
            var list = applyService.GetMyApplyList(openId, categoryId);
            foreach (CustomApplyEntity mine in list)
                Console.WriteLine("GetMyApplyList: {0} {1} APPLY_STATUS={2}", mine.TASK_NO, mine.CATEGORY_NAME, mine.APPLY_STATUS);
            Console.WriteLine("GetLookFlagCount: {0}", applyService.GetLookFlagCount(openId));
        }
    }
}
