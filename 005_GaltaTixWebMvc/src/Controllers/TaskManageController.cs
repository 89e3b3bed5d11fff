/*
 * Serves the back-office screens for customer applications (tasks): filtered and paged lists, a
 * monthly summary report with Excel export, detail views and status changes. The list actions
 * share one pattern: GET queries with an empty keyword, while POST reads "keyword" from the form,
 * falling back to the query string. Each passes a pager string to the service and receives the
 * rendered pager back through an out parameter, which goes to ViewBag.Pager. Returning and
 * completing a task both save the new status through UpdateStatusReason and then send a WeChat
 * notice built from the posted entity. Completion may first post the stored record to an external
 * API.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Mvc;
using GaltaTix.Entity;
using MiveNex.Util;
using GaltaTix.WebCode;
using MiveNex.Util.WebControl;
using MiveNex.Util.Offices;
using GaltaTix.Util;
namespace GaltaTix.WebMvc.Controllers
{
    public class TaskManageController : MyControllerBase
    {
        /// <summary>
        /// Both services arrive through the constructor: service reads and updates applications,
        /// and categoryService supplies the field definitions of a category.
        /// </summary>
        IService.ICustomApplyService service;
        IService.ICategoryService categoryService;
        public TaskManageController(IService.ICustomApplyService _service,IService.ICategoryService _categoryService)
        {
            service = _service;
            this.categoryService = _categoryService;
        }
        // GET: TaskManage
        public ActionResult Index()
        {
            return View();
        }
        [HttpGet]
        [HandlerAuthorize]
        public ActionResult List()
        {
            string pagination = string.Empty;
            string queryJson = string.Empty;
            // The third argument is read before the call runs, so the service receives the current
            // value (empty here); the out parameter then replaces it with the pager markup.
            var data = service.GetPagedList(out pagination, pagination, queryJson);
            ViewBag.Pager = pagination;
            ViewBag.Keyword = queryJson;
            return View(data);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult List(FormCollection collection)
        {
            string pagination = string.Empty;
            string queryJson = string.Empty;
            // A null collection falls back to the query string, so paging links that carry
            // "&keyword=" still filter the same way.
            if (null == collection)
            {
                queryJson = Request.QueryString["keyword"];
            }
            else
            {
                queryJson = collection["keyword"];
            }
            // For keyword "abc" this gives "&keyword=abc", which the service receives as its input
            // pager string.
            pagination = string.Format("&keyword={0}", queryJson);
            var data = service.GetPagedList(out pagination, pagination, queryJson);
            ViewBag.Pager = pagination;
            ViewBag.Keyword = queryJson;
            return View(data);
        }
        /// <summary>
        /// 我处理的
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MyHandleList()
        {
            string pagination = string.Empty;
            string queryJson = string.Empty;
            // On GET the keyword is empty, so the input pager string is just "&keyword=".
            pagination = string.Format("&keyword={0}", queryJson);
            // The current user id is converted to an int and scopes the list to that user.
            var data = service.GetMyHandleList(out pagination, pagination, Extensions.ToInt(SystemInfo.CurrentUserId), queryJson);
            ViewBag.Pager = pagination;
            ViewBag.Keyword = queryJson;
            return View(data);
        }
        [ValidateAntiForgeryToken]
        [HttpPost]
        public ActionResult MyHandleList(FormCollection collection)
        {
            string pagination = string.Empty;
            string queryJson = string.Empty;
            if (null == collection)
            {
                queryJson = Request.QueryString["keyword"];
            }
            else
            {
                queryJson = collection["keyword"];
            }
            pagination = string.Format("&keyword={0}", queryJson);
            var data = service.GetMyHandleList(out pagination, pagination, Extensions.ToInt(SystemInfo.CurrentUserId), queryJson);
            ViewBag.Pager = pagination;
            ViewBag.Keyword = queryJson;
            return View(data);
        }
        /// <summary>
        /// 待处理
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [HandlerAuthorize]
        public ActionResult MyPendingList()
        {
            string pagination = string.Empty;
            string queryJson = string.Empty;
            // The operator's user id and IsSuper flag both go to the service, which decides the
            // pending scope from them.
            var operatorInfo = OperatorProvider.Provider.Current();
            var data = service.GetMyPendingList(out pagination, pagination, Extensions.ToInt(operatorInfo.UserId), operatorInfo.IsSuper, queryJson);
            ViewBag.Pager = pagination;
            ViewBag.Keyword = queryJson;
            return View(data);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult MyPendingList(FormCollection collection)
        {
            string pagination = string.Empty;
            string queryJson = string.Empty;
            if (null == collection)
            {
                queryJson = Request.QueryString["keyword"];
            }
            else
            {
                queryJson = collection["keyword"];
            }
            // This POST passes an empty input pager string, unlike List and MyHandleList, which
            // build "&keyword=..." first.
            var operatorInfo = OperatorProvider.Provider.Current();
            var data = service.GetMyPendingList(out pagination, pagination, Extensions.ToInt(operatorInfo.UserId), operatorInfo.IsSuper, queryJson);
            ViewBag.Pager = pagination;
            ViewBag.Keyword = queryJson;
            return View(data);
        }
        /// <summary>
        /// 报表统计
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [HandlerAuthorize]
        public ActionResult ReportList()
        {
            // SMonth is expected in "yyyy-MM" form; when it is missing or empty the current month
            // is used.
            string queryJson = Request.QueryString["SMonth"];
            if (queryJson.IsEmpty())
                queryJson = DateTime.Now.ToString("yyyy-MM");
            // ViewBag.Query holds "SMonth=<month>" for the view to reuse in its links, for example
            // the export link.
            string pageUrl = string.Format("SMonth={0}", queryJson);
            var data = service.GetReportList(queryJson,"");
            ViewBag.SMonth = queryJson;
            ViewBag.Query = pageUrl;
            return View(data);
        }
        [ValidateAntiForgeryToken]
        [HttpPost]
        public ActionResult ReportList(FormCollection collection)
        {
            string queryJson = string.Empty;
            if (null == collection)
            {
                queryJson = Request.QueryString["SMonth"];
            }
            else
            {
                queryJson = collection["SMonth"];
            }
            // The POST path has no default month, so an empty SMonth reaches GetReportList
            // unchanged.
            string pageUrl = string.Format("SMonth={0}", queryJson);
            var data = service.GetReportList(queryJson, "");
            ViewBag.SMonth = queryJson;
            ViewBag.Query = pageUrl;
            return View(data);
        }
        public ActionResult MyPending(string taskId, string categoryId, string projectName, string showFlg)
        {
            ViewBag.TASK_ID = taskId;
            ViewBag.ShowFlg = showFlg;
            // The view model pairs the task's stored details with the field list of its category;
            // a categoryId that fails integer conversion goes through whatever Extensions.ToInt
            // returns for it.
            var model = new ViewModelApply(service.GetMyApplyDetailsEntity(taskId), categoryService.GetFileldByCategoryId(Extensions.ToInt(categoryId), string.Empty));
            // The page title comes from the stored category name, while MyPendingCheck takes it
            // from the projectName argument.
            ViewBag.Title = model.CustomApply.CATEGORY_NAME;
            return View(model);
        }
        public ActionResult MyPendingCheck(string taskId, string categoryId, string projectName, string showFlg)
        {
            ViewBag.Title = projectName;
            ViewBag.TASK_ID = taskId;
            ViewBag.ShowFlg = showFlg;
            var model = new ViewModelApply(service.GetMyApplyDetailsEntity(taskId), categoryService.GetFileldByCategoryId(Extensions.ToInt(categoryId), string.Empty));
            return View(model);
        }
        /// <summary>
        /// 查看预览图片
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult PreviewImg(string uploadFile, string notUrl)
        {
            // The preview address is the configured upload base URL followed by the relative file
            // path; a non-empty notUrl replaces it.
            string uploadFilePath = ConfigHelper.GetValue("UpLoadFileUrl");
            ViewBag.UploadFilePath = uploadFilePath + uploadFile;
            if (!notUrl.IsEmpty())
            {
                ViewBag.UploadFilePath = notUrl;
            }
            return View();
        }

        /// <summary>
        /// 撤销任务
        /// </summary>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        [ValidateAntiForgeryToken]
        [HttpPost]
        [AjaxOnly]
        public ActionResult RevokeTask(string keyValue,int status)
        {
            
            // keyValue must convert to a Guid; the status value comes from the caller, so this one
            // action can set any status.
            service.UpdateStatus(keyValue.ToGuid(), status);
            return Success("操作成功");
        }
        /// <summary>
        /// 返回任务
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public ActionResult BackTask(string taskId)
        {
            
            // Only renders the view; nothing is loaded for taskId here.
            return View();
        }
        /// <summary>
        /// 提交任务
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public ActionResult CommitTask(string taskId)
        {
            
            return View();
        }
        /// <summary>
        /// 删除任务
        /// </summary>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        [ValidateAntiForgeryToken]
        [HttpPost]
        [AjaxOnly]
        public ActionResult DeleteForm(string keyValue)
        {
            // The key is passed to the service as a string, without conversion.
            service.Delete(keyValue);
            return Success("操作成功");
        }
        /// <summary>
        /// 提交返回表单
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [ValidateAntiForgeryToken]
        [HttpPost]
        [AjaxOnly]
        public ActionResult BackForm(CustomApplyEntity entity)
        {
            if (entity.IS_SEND_SMS)//发送短信
            {
            }
            // The current user becomes the handling staff, and status 3 marks the task as
            // returned, which matches the "已退回" text in the notice.
            entity.STAFF_ID = Extensions.ToInt(SystemInfo.CurrentUserId);
            entity.STATUS_DATE = DateTime.Now;
            entity.APPLY_STATUS = 3;
            // The status is saved before the notice is sent, so a failing WeChat call still leaves
            // the task returned.
            service.UpdateStatusReason(entity);
            // Every notice field (OPEN_ID from SOURCE_ID, category, date, task number) comes from
            // the posted entity, not the stored record; the remark adds the configured HotLine
            // number.
            WeChatApi.SendWeChatMsg(new WeChatMsgEntity() { OPEN_ID = entity.SOURCE_ID, MSG_TYPE = "2", FIRST = "您申请的" + entity.CATEGORY_NAME + "已退回", KEYWORD1 = entity.APPLY_DATE.ToString("yyyy-MM-dd"), KEYWORD2 = entity.TASK_NO + "|" + entity.CATEGORY_NAME, KEYWORD3 = "已退回", REMARK = string.Format("您提交的业务工单已退回！如有疑问，请拨打电话：{0}，进行咨询。", ConfigHelper.GetValue("HotLine").ToString()) });
            return Success("操作成功");
        }
        /// <summary>
        /// 提交处理表单
        /// </summary>
        /// <returns></returns>
        [ValidateAntiForgeryToken]
        [HttpPost]
        [AjaxOnly]
        public ActionResult SubmitForm(CustomApplyEntity entity)
        {
            
            //如果提交的自定义单，进行接口提交处理
            CustomApplyEntity ca = service.GetMyApplyEntity(entity.TASK_ID.ToString());
            // The stored record, not the posted one, decides whether an external API is called.
            if (!string.IsNullOrEmpty(ca.API_URL))
            {
                string url = string.Format(ca.API_URL);
                // The whole stored entity is serialized to JSON, URL-encoded and sent as a single
                // form field named "data".
                string data = "data=" + HttpUtility.UrlEncode(Extensions.ToJson(ca));
                string res = OAuthProvider.Instance.Post(url, data);

                MiveNex.Util.WebControl.AjaxResult resM = res.ToObject<AjaxResult>();
                // Any response other than success ends the action here, before the status is
                // updated or a notice is sent.
                if (resM.type != ResultType.success)
                {
                    return Error("提交API接口失败");
                }
            }
            //如果允许提交后发送短信，调用发送短信接口
            if (entity.IS_SEND_SMS)//发送短信
            {
            }
            // Status 1 marks the task as handled, as the "已处理" text in the notice states.
            entity.STAFF_ID = Extensions.ToInt(SystemInfo.CurrentUserId);
            entity.STATUS_DATE = DateTime.Now;
            entity.APPLY_STATUS = 1;
            service.UpdateStatusReason(entity);
            // This notice differs from BackForm's in its MSG_TYPE and wording, and goes to the
            // same SOURCE_ID.
            WeChatApi.SendWeChatMsg(new WeChatMsgEntity() { OPEN_ID = entity.SOURCE_ID, MSG_TYPE = "3", FIRST = "您申请的" + entity.CATEGORY_NAME + "已处理完成", KEYWORD1 = entity.APPLY_DATE.ToString("yyyy-MM-dd"), KEYWORD2 = entity.TASK_NO + "|" + entity.CATEGORY_NAME, KEYWORD3 = "已处理", REMARK = string.Format("您提交的业务工单已处理完成！如有疑问，请拨打电话：{0}，进行咨询。", ConfigHelper.GetValue("HotLine").ToString()) });
            return Success("提交成功");
        }
        /// <summary>
        /// 导出
        /// </summary>
        /// <returns></returns>
        public ActionResult ExportByProgress()
        {
            // The month default is the same as in ReportList, so the export matches the report
            // shown for the same SMonth.
            string queryJson = Request.QueryString["SMonth"];
            if (queryJson.IsEmpty())
                queryJson = DateTime.Now.ToString("yyyy-MM");
            DataTable dt = service.GetReportList(queryJson,"");
            // The month must be at least 7 characters in "yyyy-MM" form, since characters 0–3 give
            // the year and 5–6 the month; a shorter value makes Substring throw.
            string excelName = queryJson.Substring(0, 4) + "年" + queryJson.Substring(5, 2) + "月统计";
            ExcelConfig excelconfig = new ExcelConfig();
            excelconfig.Title = excelName;
            excelconfig.TitleFont = "微软雅黑";
            excelconfig.TitlePoint = 25;
            excelconfig.FileName = excelName + ".xls";
            excelconfig.HeadPoint = 14;
            excelconfig.IsAllSizeColumn = true;
            excelconfig.ColumnEntity = new List<MiveNex.Util.Offices.ColumnEntity>();
            // Each ColumnEntity maps a DataTable column to its Excel header, so the report query
            // must return ROW_NUM, CATEGORY_NAME and SUM_NUM.
            excelconfig.ColumnEntity.Add(new ColumnEntity() { Column = "ROW_NUM", ExcelColumn = "序号" });
            excelconfig.ColumnEntity.Add(new ColumnEntity() { Column = "CATEGORY_NAME", ExcelColumn = "当前栏目" });
            excelconfig.ColumnEntity.Add(new ColumnEntity() { Column = "SUM_NUM", ExcelColumn = "总数" });
            // The table and config go to ExcelHelper.ExcelDownload, and the success result is
            // returned only after it completes.
            ExcelHelper.ExcelDownload(dt, excelconfig);
            return Success("导出成功。");
        }
    }
}
