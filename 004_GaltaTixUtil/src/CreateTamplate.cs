/*
 * Builds the complete text of a Razor view for one business category's application form by
 * appending markup and inline JavaScript to a StringBuilder. The category's field list drives the
 * whole result. It is walked once to render each input cell, then walked again to emit the script
 * that reads, checks and posts each value, and to restore select values on re-apply. Upload files
 * and note documents add optional upload placeholders, uploader setup and a "read and agree"
 * switch. Razor expressions such as @ViewBag.BatchID and @Request.QueryString are written as
 * literal text, so they are evaluated only when the returned view is rendered, not while this
 * method runs.
 */
using System.Text;
using System.Collections.Generic;
using System.Linq;
using GaltaTix.Entity;

namespace GaltaTix.Util
{
    /// <summary>
    /// Holds only the static SetContent generator and keeps no state, so each call builds its
    /// output independently of earlier calls.
    /// </summary>
    public class CreateTamplate
    {
        /// <summary>
        /// Returns the whole view as one string. FormFileldList is enumerated with no null check,
        /// so it must be non-null, though it may be empty, which yields a form with only the title,
        /// buttons and script scaffolding. Every FIELD_NAME has Equals called on it, so it must be
        /// non-null. UploadFileList and NoteDocList are null-checked here. FIELD_NAME is emitted as
        /// an element id, a JavaScript variable name and an object key, so it must be valid in all
        /// three roles.
        /// </summary>
        public static string SetContent(CategoryEntity data, string weUrl)
        {
            StringBuilder str = new StringBuilder();
            // The Razor code block sets the page title from CATEGORY_NAME. The generated script
            // reads it back through @ViewBag.Title and posts it as CATEGORY_NAME.
            str.Append("@{\r\n");
            str.AppendFormat("      ViewBag.Title = \"{0}\";\r\n", data.CATEGORY_NAME);
            str.Append("      Layout = \"~/Views/Shared/_ApplyLayout.cshtml\";");
            str.Append("\r\n");
            str.Append("}\r\n");
            str.Append("\r\n");
            // The model directive only types the view. The generated markup reads no model
            // properties; its data comes from ViewBag, the query string and the ajax calls.
            str.Append("@model GaltaTix.Entity.CustomApplyEntity\r\n");
            // form1 is the id that the re-apply branch passes to formSerialize, so renaming it
            // stops saved values from being refilled.
            str.Append("<form id=\"form1\">\r\n");
            str.Append("<div class=\"page\">");
            str.Append("\r\n");
            str.Append("    <div class=\"page__bd\">");
            str.Append("\r\n");
            str.Append("    <div class=\"weui-cell__bd\">\r\n");
            str.AppendFormat("    <div class=\"weui-cells__title\">{0} | 表单信息</div>",data.CATEGORY_NAME);
            // Writes one weui-cell per field, in list order, each with a label column and a
            // control column. The same list order later fixes the order of validation checks and
            // of keys in postData.
            foreach (FormFileldEntity field in data.FormFileldList)
            {
                str.Append("\r\n");
                str.Append("      <div class=\"weui-cell\">");
                str.Append("\r\n");
                str.Append("      <div class=\"weui-cell__hd\">");
                // The red asterisk on required fields is display only. The matching empty-value
                // check is emitted separately in SubmitForm.
                if (field.IS_REQUIRED)
                {
                    str.Append("\r\n");
                    str.AppendFormat("        <label class=\"weui-label\">{0}<font color=\"red\">*</font></label>", field.FIELD_TITLE);
                    str.Append("\r\n");
                    str.Append("      </div>");
                }
                else
                {
                    str.Append("\r\n");
                    str.AppendFormat("        <label class=\"weui-label\">{0}</label>", field.FIELD_TITLE);
                    str.Append("\r\n");
                    str.Append("          </div>");
                }
                str.Append("\r\n");
                str.Append("      <div class=\"weui-cell__bd\">");
                // HTML_ELEMENT selects the control. 0 is a free input whose kind depends on
                // FIELD_RULE, 1 is a text input with CHECK_TIP as placeholder, 2 is a select, 4 to
                // 6 are fixed-id dictionary selects, and 7 is a read-only input. These are
                // independent ifs, so a code such as 3 leaves the control column empty.
                if (field.HTML_ELEMENT == 0)
                {
                    str.Append("\r\n");
                    // FIELD_RULE 1 is the 11-digit numeric entry. The oninput handler cuts
                    // anything past 11 characters, so a typed 12th digit is simply dropped, while
                    // SubmitForm rejects any other length, so a 10-digit value is refused.
                    if (field.FIELD_RULE == 1)
                    {
                        str.AppendFormat("        <input id=\"{0}\" name=\"{0}\" class=\"weui-input\" type=\"number\" pattern=\"[0-9]*\" oninput=\"if(value.length>11)value=value.slice(0,11)\" placeholder=\"请输入{1}\">", field.FIELD_NAME, field.FIELD_TITLE);
                    }
                    else if (field.FIELD_RULE == 2)
                    {
                        str.AppendFormat("        <input id=\"{0}\" name=\"{0}\" class=\"weui-input\" type=\"text\" placeholder=\"请输入{1}\">", field.FIELD_NAME, field.FIELD_TITLE);
                    }
                    else
                    {
                        // Fields named NEW_ADDRESS or ADDRESS get a textarea plus a locator image
                        // whose click calls selectAddress with the field name. selectAddress is
                        // defined only inside the map block near the end of the script.
                        if (field.FIELD_NAME.Equals("NEW_ADDRESS") || field.FIELD_NAME.Equals("ADDRESS"))
                        {
                            str.AppendFormat("        <div style=\"float:left\"><textarea rows=\"1\" id=\"{0}\" name=\"{0}\" class=\"van-field__control\" style=\"height:60px;\"></textarea></div>\r\n",field.FIELD_NAME);
                            str.AppendFormat("        <div style=\"float:left;padding-left:10px\"><img src=\"~/Content/images/locator5.png\" width=\"30\" height=\"30\" onclick=\"selectAddress('{0}')\" /></div>",field.FIELD_NAME);
                        }
                        else
                        {
                            str.AppendFormat("        <input id=\"{0}\" name=\"{0}\" class=\"weui-input\" type=\"text\" placeholder=\"请输入{1}\">", field.FIELD_NAME, field.FIELD_TITLE);
                        }

                    }
                }
                if (field.HTML_ELEMENT == 1)
                {
                    str.Append("\r\n");
                    str.AppendFormat("        <input id=\"{0}\" name=\"{0}\" class=\"weui-input\" type=\"text\" placeholder=\"{1}\">", field.FIELD_NAME, field.CHECK_TIP);
                }
                if ( field.HTML_ELEMENT == 2)
                {
                    str.Append("\r\n");
                    // NEW_ID_CARD_TYPE is the only select whose options, values 1 to 4, are
                    // written here. Every other code-2 select is emitted empty and must be filled
                    // by script, as CLIENT_NO is by the client-number requests.
                    if (field.FIELD_NAME.Equals("NEW_ID_CARD_TYPE"))
                    {
                        str.Append("        <select class=\"weui-select\" name=\"NEW_ID_CARD_TYPE\" id=\"NEW_ID_CARD_TYPE\">\r\n");
                        str.Append("            <option value=\"1\">身份证</option>\r\n");
                        str.Append("            <option value=\"2\">居民户口簿</option>\r\n");
                        str.Append("            <option value=\"3\">军官证</option>\r\n");
                        str.Append("            <option value=\"4\">临时身份证</option>\r\n");
                        str.Append("        </select>");
                    }
                    else
                    {
                        str.AppendFormat("        <select class=\"weui-select\" name=\"{0}\" id=\"{0}\"></select>", field.FIELD_NAME);
                    }
                }
                // Codes 4, 5 and 6 ignore FIELD_NAME and always use the ids REPAIR_TYPE,
                // REPORT_TYPE and CHECK_METER_TYPE, which the dictionary requests target.
                // SubmitForm reads every field by FIELD_NAME, so the chosen value is collected
                // only when FIELD_NAME equals that fixed id. Two fields with the same code would
                // give two elements with one id.
                if (field.HTML_ELEMENT == 4)
                {
                    str.Append("\r\n");
                    str.Append("        <select class=\"weui-select\" name=\"REPAIR_TYPE\" id=\"REPAIR_TYPE\">\r\n");
                    str.Append("        </select>");
                }
                if (field.HTML_ELEMENT == 5)
                {
                    str.Append("\r\n");
                    str.Append("        <select class=\"weui-select\" name=\"REPORT_TYPE\" id=\"REPORT_TYPE\">\r\n");
                    str.Append("        </select>");
                }
                if (field.HTML_ELEMENT == 6)
                {
                    str.Append("\r\n");
                    str.Append("        <select class=\"weui-select\" name=\"CHECK_METER_TYPE\" id=\"CHECK_METER_TYPE\">\r\n");
                    str.Append("        </select>");
                }
                // The code-7 input cannot be typed into, yet SubmitForm still reads it, posts it
                // and checks it when required. Its value can come only from script, such as
                // formSerialize or GetClientInfo.
                if (field.HTML_ELEMENT == 7)
                {
                    str.Append("\r\n");
                    str.AppendFormat("        <input id=\"{0}\" name=\"{0}\" class=\"weui-input\" type=\"text\" placeholder=\"请输入{1}\" readonly=\"readonly\">", field.FIELD_NAME, field.FIELD_TITLE);
                }
                str.Append("\r\n");
                str.Append("        </div>");
                str.Append("\r\n");
                str.Append("      </div>");
            }
            str.Append("\r\n");
            // An empty or null upload list writes neither the heading nor any placeholder. Each
            // file gets a div whose id is UL plus its UPLOAD_FILE_ID, and that same id is passed
            // to the uploader call emitted later in the ready handler.
            if (data.UploadFileList != null && data.UploadFileList.ToList().Count > 0)
            {
                str.Append("    <div class=\"weui-cells__title\">所需资料证件上传</div>\r\n");
                foreach (UploadFileEntity file in data.UploadFileList)
                {
                    str.AppendFormat("    <div id=\"UL{0}\"></div>\r\n",file.UPLOAD_FILE_ID);
                }
            }
            // The notice block is written only when at least one note document exists. It holds a
            // hidden radio starting at off, a switch, and one link per note that opens it through
            // NoteDocShow with NOTE_DOC_ID.
            if (data.NoteDocList != null && data.NoteDocList.ToList().Count>0)
            {
                str.Append("    <div class=\"weui-cell\" style=\"background-color:#F3F4F9;\">\r\n");
                str.Append("        <div class=\"weui-cell__hd\">\r\n");
                // NodeDocValue holds the on/off state that the switch click handler flips. This
                // value, not the checkbox's checked state, decides whether the submit button is
                // shown.
                str.Append("            <input hidden=\"hidden\" id=\"NodeDocValue\" name=\"NodeDocValue\" type=\"radio\" value=\"off\" checked=\"checked\" />\r\n");
                str.Append("            <input class=\"weui-switch\" type=\"checkbox\" id=\"NodeDocSwitch\" name=\"NodeDocSwitch\" style=\"float:left;\" />\r\n");
                str.Append("        </div>\r\n");
                str.Append("        <div class=\"weui-cell__bd\" style=\"font-size:14px;color:#808080;\">\r\n");
                str.Append("            我已阅读\r\n");
                foreach (NoteDocEntity note in data.NoteDocList)
                {
                    str.AppendFormat("      <a href=\"#\" style=\"color:blue;\" onclick=\"NoteDocShow('{0}');\"> 《{1}》 </a>\r\n",note.NOTE_DOC_ID,note.NOTE_TITLE);

                }
                str.Append("            ，并愿意遵守各项规则。\r\n");
                str.Append("        </div>\r\n");
                str.Append("    </div>\r\n");
            }
            // With notes, the button shows once the notice switch is on; without them there is no switch.
            str.AppendFormat("    <a href=\"javascript:;\" class=\"weui-btn weui-btn_primary\" style=\"display: {0};\" onclick=\"SubmitForm()\" id=\"showToast\">提交</a>\r\n", data.NoteDocList != null && data.NoteDocList.Any() ? "none" : "block");
            // showTJ is the loading-state button. It stays hidden until a successful response
            // swaps it in place of showToast.
            str.Append("    <a href=\"javascript:;\" class=\"weui-btn weui-btn_primary weui-btn_loading\" style=\"display:none;\" id=\"showTJ\"><i class=\"weui-loading\"></i>提交中</a>\r\n");
            str.Append("    @*成功提示*@\r\n");
            str.Append("    <div id=\"toast\" style=\"display: none;\">\r\n");
            str.Append("        <div class=\"weui-mask_transparent\"></div>\r\n");
            str.Append("        <div class=\"weui-toast\">\r\n");
            str.Append("            <i class=\"weui-icon-success-no-circle weui-icon_toast\"></i>\r\n");
            str.Append("            <p class=\"weui-toast__content\">提交成功</p>\r\n");
            str.Append("        </div>\r\n");
            str.Append("    </div>\r\n");
            str.Append("    @*跳转客户号绑定链接*@\r\n");
            // dialogBinding opens only in the branch without keyValue, when IS_CLIENT_SHOW is set
            // and the UpMisClientNo cookie is missing or marks the user unbound. Its two buttons
            // call CloseBinding and RedirectBinding, which are written in the same conditional
            // block as selectAddress.
            str.Append("    <div class=\"js_dialog\" id=\"dialogBinding\" style=\"opacity: 1; display: none;\">\r\n");
            str.Append("        <div class=\"weui-mask\"></div>\r\n");
            str.Append("        <div class=\"weui-dialog\">\r\n");
            str.Append("            <div class=\"weui-dialog__hd\"><strong class=\"weui-dialog__title\"></strong></div>\r\n");
            str.Append("            <div class=\"weui-dialog__bd\">未绑定客户号,确定要绑定吗？</div>\r\n");
            str.Append("            <div class=\"weui-dialog__ft\">\r\n");
            str.Append("                <a href=\"javascript:;\" class=\"weui-dialog__btn weui-dialog__btn_default\" id=\"CloseBinding\" onclick=\"CloseBinding()\">取消</a>\r\n");
            str.Append("                <a href=\"javascript:;\" class=\"weui-dialog__btn weui-dialog__btn_primary\" id=\"RedirectBinding\" onclick=\"RedirectBinding()\">确定</a>\r\n");
            str.Append("            </div>\r\n");
            str.Append("        </div>\r\n");
            str.Append("    </div>\r\n");
            str.Append("    </div>\r\n");
            str.Append("    </div>\r\n");
            str.Append(" </div>\r\n");
            // l-map is the hidden container that initMap builds its Baidu map in.
            str.Append(" <div id=\"l-map\" style=\"display:none\"></div>\r\n");
            str.Append(" </form>\r\n");
            str.Append("<script>\r\n");
            str.Append("    //批次防止重复提交定义锁\r\n");
            // slock is the submit lock. SubmitForm clears it on entry and every failing check sets
            // it back, so a second tap while a post is pending returns at once.
            str.Append("    var slock = true;\r\n");
            str.Append("    //批次ID;\r\n");
            // The batch id is taken from ViewBag at render time. It is sent in each uploader's
            // params, in the re-apply request and in postData.
            str.Append("    var batchID = '@ViewBag.BatchID';\r\n");
            str.Append("    //客户号列表;\r\n");
            // clientNos, keyValue, openId and categoryId come from the page query string through
            // $.request. They are reused in request urls and in the redirect after submit.
            str.Append("    var clientNos = $.request(\"clientNos\");\r\n");
            str.Append("    //重新申请时，加载申请数据;\r\n");
            str.Append("    var keyValue = $.request(\"keyValue\");\r\n");
            str.Append("    //OpenId;\r\n");
            str.Append("    var openId =  $.request(\"openId\");\r\n");
            str.Append("    //业务类别ID;\r\n");
            str.Append("    var categoryId =  $.request(\"categoryId\");\r\n");
            str.Append("\r\n");
            str.Append("    //初始化上传控件\r\n");
            str.Append("    $(function () {\r\n");
            str.Append("    \r\n");
            // Collects the names of address fields rendered as code-0 inputs. initMap later writes
            // the geocoded address into each of them.
            List<string> list = data.FormFileldList.Where(x => (x.FIELD_NAME.Equals("ADDRESS") || x.FIELD_NAME.Equals("NEW_ADDRESS"))&&x.HTML_ELEMENT.Equals(0)).Select(x => x.FIELD_NAME).ToList();
            // Guards the map comment in the ready handler and the block near the end that defines
            // initMap, selectAddress, CloseBinding and RedirectBinding.
            if (list != null)
            {
                str.Append("    //初始化地图\r\n");
                str.Append("    //initMap();\r\n");
            }
            if (data.UploadFileList != null && data.UploadFileList.ToList().Count > 0)
            {
                foreach (UploadFileEntity file in data.UploadFileList)
                {
                    // A FILE_NAME exactly equal to this literal uses the signature uploader; every
                    // other file uses the plain uploader with the same options.
                    if (file.FILE_NAME.Equals("个人签名"))
                    {
                        str.Append("        $.weuiUploaderSignName({\r\n");
                    }
                    else
                    {
                        str.Append("        $.weuiUploader({\r\n");
                    }
                    str.AppendFormat("            id: 'UL{0}',\r\n",file.UPLOAD_FILE_ID);
                    // Required uploads get the red asterisk appended to the title text passed to
                    // the uploader.
                    if (file.IS_REQUIRED)
                    {
                        str.AppendFormat("            title: '{0}',\r\n",file.FILE_NAME + "<font color=\"red\">*</font></label>");
                    }
                    else
                    {
                        str.AppendFormat("            title: '{0}',\r\n", file.FILE_NAME);
                    }
                    str.Append("            uploadURL: contentPath+'/CustomUpload/UploadFile',\r\n");
                    str.Append("            removeURL: contentPath+'/CustomUpload/RemoveFile',\r\n");
                    // Every uploader shares the same upload and remove endpoints and fileNum of 2.
                    // Each posts its own UPLOAD_FILE_ID together with the batch id.
                    str.Append("            fileNum: 2,\r\n");
                    str.Append("            param: { fileId: '"+ file.UPLOAD_FILE_ID + "', batchID: batchID },\r\n");
                    str.Append("            success: function (data) {\r\n");
                    str.Append("                //TODO\r\n");
                    str.Append("            }\r\n");
                    str.Append("        });\r\n");
                }
            }
            str.Append("\r\n");
            str.Append("        //初始化须知按钮开关\r\n");
            // The switch handler is always bound; without a notice block the selector matches
            // nothing and the binding has no effect. Each click flips NodeDocValue, and showToast
            // is displayed only while the value is on.
            str.Append("        $('#NodeDocSwitch').bind('click', function () { \r\n");
            str.Append("            if ($(\"#NodeDocValue\").val() == \"off\") {\r\n");
            str.Append("                $(\"#NodeDocValue\").val(\"on\");\r\n");
            str.Append("            } else {\r\n");
            str.Append("                $(\"#NodeDocValue\").val(\"off\");\r\n");
            str.Append("            }\r\n");
            str.Append("            if ($(\"#NodeDocValue\").val() == \"off\") {\r\n");
            str.Append("                $(\"#showToast\").css('display', 'none');\r\n");
            str.Append("            } else {\r\n");
            str.Append("                $(\"#showToast\").css('display', 'block');\r\n");
            str.Append("            }\r\n");
            str.Append("        });\r\n");
            str.Append("\r\n");
            // When CLIENT_NO is rendered as a select, its options are loaded from GetClientNoList
            // for the current openId. A record with clientNo 1001 gives an option valued 1001
            // whose text is 1001| followed by clientName.
            if (data.FormFileldList.Where(x => x.FIELD_NAME.Equals("CLIENT_NO") && x.HTML_ELEMENT == 2).FirstOrDefault() != null)
            {
                str.Append("        //初始化户号下拉框\r\n");
                str.Append("        $.ajax({\r\n");
                str.Append("            url: contentPath+\"/TemplateApply/GetClientNoList?openId=\"+openId,\r\n");
                str.Append("            type: \"get\",\r\n");
                str.Append("            success: function (data) {\r\n");
                str.Append("                var dataObject=eval(data);\r\n");
                str.Append("                for (var i in dataObject) {\r\n");
                str.Append("                     $(\"#CLIENT_NO\").append(\"<option value='\"+dataObject[i].clientNo+\"'>\" + dataObject[i].clientNo + \"|\" + dataObject[i].clientName + \"</option>\");\r\n");
                str.Append("                }\r\n");
                str.Append("            }\r\n");
                str.Append("        })\r\n");
            }
            // REPAIR_TYPE and REPORT_TYPE options take DICT_VALUE:DICT_VALUE_DESC as the value and
            // the description as the text. For DICT_VALUE 2 and description d, the value is 2:d
            // and the text is d.
            if (data.FormFileldList.Where(x=>x.HTML_ELEMENT == 4).FirstOrDefault()!=null)
            {

                str.Append("        //初始化户号下拉框\r\n");
                str.Append("        $.ajax({\r\n");
                str.Append("            url:contentPath + \"/Dict/GetDictItemJson?keyValue=REPAIR_TYPE\",\r\n");
                str.Append("            type: \"get\",\r\n");
                str.Append("            success: function (data) {\r\n");
                str.Append("                var dataObject=eval(data);\r\n");
                str.Append("                for (var i in dataObject) {\r\n");
                str.Append("                     $(\"#REPAIR_TYPE\").append(\"<option value='\" +dataObject[i].DICT_VALUE +\":\"+ dataObject[i].DICT_VALUE_DESC +  \"'>\"+ dataObject[i].DICT_VALUE_DESC + \"</option>\");");
                str.Append("                }\r\n");
                str.Append("            }\r\n");
                str.Append("        })\r\n");
            }
            if (data.FormFileldList.Where(x => x.HTML_ELEMENT == 5).FirstOrDefault() != null)
            {
                str.Append("        //初始报修类型下拉框\r\n");
                str.Append("        $.ajax({\r\n");
                str.Append("            url:contentPath + \"/Dict/GetDictItemJson?keyValue=REPORT_TYPE\",\r\n");
                str.Append("            type: \"get\",\r\n");
                str.Append("            success: function (data) {\r\n");
                str.Append("                var dataObject=eval(data);\r\n");
                str.Append("                for (var i in dataObject) {\r\n");
                str.Append("                     $(\"#REPORT_TYPE\").append(\"<option value='\" +dataObject[i].DICT_VALUE +\":\"+ dataObject[i].DICT_VALUE_DESC + \"'>\"+ dataObject[i].DICT_VALUE_DESC + \"</option>\");");
                str.Append("                }\r\n");
                str.Append("            }\r\n");
                str.Append("        })\r\n");
            }
            // CHECK_METER_TYPE reverses the dictionary mapping: the description alone is the
            // option value and value:description is the text. A saved value must therefore equal
            // the bare description for the re-apply .val() call to select it.
            if (data.FormFileldList.Where(x=>x.HTML_ELEMENT ==6).FirstOrDefault()!=null)
            {
                str.Append("        //初始验表下拉框\r\n");
                str.Append("        $.ajax({\r\n");
                str.Append("            url:contentPath + \"/Dict/GetDictItemJson?keyValue=CHECK_METER_TYPE\",\r\n");
                str.Append("            type: \"get\",\r\n");
                str.Append("            success: function (data) {\r\n");
                str.Append("                var dataObject=eval(data);\r\n");
                str.Append("                for (var i in dataObject) {\r\n");
                str.Append("                     $(\"#CHECK_METER_TYPE\").append(\"<option value='\" + dataObject[i].DICT_VALUE_DESC + \"'>\"+dataObject[i].DICT_VALUE +\":\"+ dataObject[i].DICT_VALUE_DESC +  \"</option>\");");
                str.Append("                }\r\n");
                str.Append("            }\r\n");
                str.Append("        })\r\n");
            }
            str.Append("        \r\n");
            str.Append("        //初始化户号下拉框\r\n");
            // This second CLIENT_NO load is emitted unconditionally. It posts to a relative
            // MyBinding path rather than contentPath, sends openId and clientNos, and reads
            // upper-case CLIENT_NO and CLIENT_NAME. Without a CLIENT_NO element its appends match
            // nothing.
            str.Append("        $.ajax({\r\n");
            str.Append("            url: \"../MyBinding/GetClientNoList?openId=\"+openId+\"&clientNos=\"+clientNos,\r\n");
            str.Append("            type: \"post\",\r\n");
            str.Append("            success: function (data) {\r\n");
            str.Append("                var dataObject = eval(data);\r\n");
            str.Append("                for (var i in dataObject) {\r\n");
            str.Append("                $(\"#CLIENT_NO\").append(\"<option value='\" + dataObject[i].CLIENT_NO + \"'>\"\r\n");
            str.Append("                    + dataObject[i].CLIENT_NO + \"|\" + dataObject[i].CLIENT_NAME + \"</option>\");\r\n");
            str.Append("                }\r\n");
            str.Append("            }\r\n");
            str.Append("        })\r\n");
            str.Append("        //绑定客户号change事件\r\n");
            // Changing the selected client number reloads the name, address and phone fields
            // through GetClientInfo.
            str.Append("        $(\"#CLIENT_NO\").change(function(){\r\n");
            str.Append("            GetClientInfo();\r\n");
            str.Append("        })\r\n");
            str.Append("        //初始化重新申请数据\r\n");
            // A keyValue in the query string means a re-apply. The saved form is fetched
            // synchronously with async false, and formSerialize spreads its values over form1;
            // without keyValue the bound-client check runs instead. The render-time Ticks in the
            // url make it differ for each rendering.
            str.Append("        if (!!keyValue) {\r\n");
            str.Append("            $.ajax({\r\n");
            str.Append("                url: contentPath+\"/CustomApply/GetReApplyForm?v=@System.DateTime.Now.Ticks\",\r\n");
            str.Append("                data: { keyValue: keyValue, batchId: batchID },\r\n");
            str.Append("                dataType: \"json\",\r\n");
            str.Append("                async: false,\r\n");
            str.Append("                success: function (data) {\r\n");
            str.Append("                    $(\"#form1\").formSerialize(data);\r\n");
            // setTimeout defers selecting the saved CLIENT_NO by 200 ms. The selection takes
            // effect only if the CLIENT_NO options have been appended by then, after which
            // GetClientInfo reloads the client details.
            if (data.IS_CLIENT_SHOW)
            {
                str.Append("                    setTimeout(function () {\r\n");
                str.Append("                        $(\"#CLIENT_NO\").val(data.CLIENT_NO);\r\n");
                str.Append("                        GetClientInfo();\r\n");
                str.Append("                    },200);\r\n");
            }
            // Each select field, codes 2, 4, 5 and 6, gets its saved value set again in its own
            // zero-delay timeout after formSerialize, because setting a select's value selects
            // nothing while no matching option exists. The outer Where only decides whether this
            // loop runs at all.
            if (data.FormFileldList.Where(x => x.HTML_ELEMENT == 2 || x.HTML_ELEMENT == 4 || x.HTML_ELEMENT == 5 || x.HTML_ELEMENT == 6).FirstOrDefault() != null){
                foreach (FormFileldEntity field in data.FormFileldList)
                {
                    if (field.HTML_ELEMENT == 2 || field.HTML_ELEMENT == 4 || field.HTML_ELEMENT == 5 || field.HTML_ELEMENT == 6)
                    {
                        str.Append("                    setTimeout(function(){\r\n");
                        str.AppendFormat("                     $(\"#{0}\").val(data.{0});\r\n", field.FIELD_NAME);
                        str.Append("                    });\r\n");
                    }
                }
            }
            // Saved uploads are shown as thumbnails under the container whose id is UL plus
            // UPLOAD_FILE_ID. Two dots are prefixed to UPLOAD_FILE, so a stored /files/a.jpg
            // becomes url(../files/a.jpg).
            str.Append("                    var dataObject = eval(data.CustomUploadList);\r\n");
            str.Append("                    //加载上传附件\r\n");
            str.Append("                    $.each(dataObject, function (index, item) {\r\n");
            str.Append("                    $(\"#UL\" + item.UPLOAD_FILE_ID).find(\"ul.weui-uploader__files\").append('<li class=\"weui-uploader__file\" style=\"background-image:url(..' + item.UPLOAD_FILE + ')\"></li>'); \r\n");
            str.Append("                    })\r\n");
            str.Append("                    }\r\n");
            str.Append("                });\r\n");
            str.Append("        }\r\n");
            str.Append("        else\r\n");
            str.Append("        {\r\n");
            // With IS_CLIENT_SHOW set and no keyValue, a missing, undefined or unbound
            // UpMisClientNo cookie opens the binding dialog, and the return ends the ready
            // handler. Otherwise the cookie value is selected in CLIENT_NO after 200 ms and
            // GetClientInfo runs.
            if (data.IS_CLIENT_SHOW)
            {
                str.Append("            //判断客户号是否绑定，未绑定跳转绑定链接\r\n");
                str.Append("            var upMisClientNo = Cookies.get('UpMisClientNo');\r\n");
                str.Append("            if (!upMisClientNo || typeof (upMisClientNo) == \"undefined\" || upMisClientNo == \"未绑定\") {\r\n");
                str.Append("            $('#dialogBinding').fadeIn(200);\r\n");
                str.Append("                return;\r\n");
                str.Append("            }\r\n");
                str.Append("            setTimeout(function () {\r\n");
                str.Append("               //绑定客户号change事件\r\n");
                str.Append("               $(\"#CLIENT_NO\").val(upMisClientNo);\r\n");
                str.Append("               GetClientInfo();\r\n");
                str.Append("            },200)\r\n");
            }
            str.Append("        }\r\n");
            str.Append("\r\n");
            str.Append("    });\r\n");
            str.Append("\r\n");
            // SubmitForm takes the lock, reads and checks every field and required upload, builds
            // postData and then posts it after a delay.
            str.Append("    function SubmitForm()\r\n");
            str.Append("    {\r\n");
            str.Append("\r\n");
            str.Append("        if(!slock){\r\n");
            str.Append("            return false;\r\n");
            str.Append("        }\r\n");
            str.Append("        slock= false;\r\n");
            // Declares one var per field, named by FIELD_NAME and read from the element with that
            // id, in field order. These variables feed the required checks and postData.
            foreach (FormFileldEntity field in data.FormFileldList)
            {
                if(field.HTML_ELEMENT ==1) {
                    str.AppendFormat("        var "+field.FIELD_NAME+" = $(\"#{0}\").val();\r\n", field.FIELD_NAME);
                }
                else
                {
                    str.AppendFormat("        var " + field.FIELD_NAME + " = $(\"#{0}\").val();\r\n", field.FIELD_NAME);
                }
            }
            str.Append("\r\n");
            foreach (FormFileldEntity field in data.FormFileldList)
            {
                // FIELD_RULE 1 requires exactly 11 characters whether or not the field is
                // required. An empty optional field therefore still fails, with 0 != 11, and shows
                // CHECK_TIP.
                if (field.FIELD_RULE == 1)
                {
                    str.Append("        if ($(\"#"+field.FIELD_NAME+"\").val().length != 11) {\r\n");
                    str.AppendFormat("            slock = true; return weui.topTips('{0}');\r\n",field.CHECK_TIP);
                    str.Append("        }\r\n");
                }
                // Required fields other than code 1 fail when their trimmed value is empty. Each
                // failure resets slock and returns, so only the first failing field's CHECK_TIP is
                // shown.
                if (field.HTML_ELEMENT != 1 && field.IS_REQUIRED)
                {
                    str.Append("        if ($.trim("+field.FIELD_NAME+") ==\"\" ) {\r\n");
                    str.AppendFormat("            slock = true; return weui.topTips('{0}');\r\n", field.CHECK_TIP);
                    str.Append("        }\r\n");
                }
            }
            // Coalescing a null list to an empty sequence lets a category without uploads skip
            // this loop. A required upload fails when no li exists under #uploader-UL followed by
            // its UPLOAD_FILE_ID.
            foreach (UploadFileEntity file in data.UploadFileList ?? Enumerable.Empty<UploadFileEntity>())
            {
                if (file.IS_REQUIRED)
                {
                    str.Append("        //上传附件验证\r\n");
                    str.Append("        if ($(\"#uploader-UL"+file.UPLOAD_FILE_ID+" ul li\").length < 1) {\r\n");
                    str.AppendFormat("            slock = true; return weui.topTips('请上传{0}');\r\n",file.FILE_NAME);
                    str.Append("        }\r\n");
                }
            }
            str.Append("\r\n");
            str.Append("        var postData = {\r\n");
            // The anti-forgery token is read from whatever __RequestVerificationToken input the
            // rendered page holds. The markup generated here writes no such input.
            str.Append("            \"__RequestVerificationToken\": $('[name=__RequestVerificationToken]').val(),\r\n");
            foreach (FormFileldEntity field in data.FormFileldList)
            {
                // Each field becomes a key holding the var of the same name, so a field MOBILE
                // yields MOBILE: MOBILE. The trailing comma is valid because the fixed keys always
                // follow.
                str.AppendFormat("            {0}: {0},\r\n",field.FIELD_NAME);
            }
            str.AppendFormat("            BATCH_ID: batchID,\r\n");
            // CATEGORY_NAME, CATEGORY_ID and OPEN_ID are Razor expressions resolved when the view
            // renders. They reflect that request's title and query string, not values typed by the
            // user.
            str.Append("            CATEGORY_NAME:'@ViewBag.Title',\r\n");
            str.Append("            clientNos:clientNos,\r\n");
            str.AppendFormat("            CATEGORY_ID: '@Request.QueryString[\"categoryId\"]',//类别ID\r\n");
            str.AppendFormat("            OPEN_ID: '@Request.QueryString[\"openId\"]'\r\n");
            str.Append("\r\n");
            str.Append("        };\r\n");
            str.Append("\r\n");
            str.Append("        //成功\r\n");
            str.Append("        var $toast = $('#toast');\r\n");
            str.Append("\r\n");
            // The post runs after 500 ms. A response type of "3" shows its message in an alert.
            // Any other type swaps in the loading button, fades the toast in, and one second later
            // fades it out and navigates to MyApply with openId, categoryId and clientNos. If the
            // toast is already visible, the handler returns without scheduling another redirect.
            str.Append("        window.setTimeout(function () {\r\n");
            str.Append("        $.ajax({\r\n");
            str.Append("        url: contentPath+\"/CustomApply/ApplyForm\",\r\n");
            str.Append("        data: postData,\r\n");
            str.Append("        type: \"post\",\r\n");
            str.Append("        dataType: \"json\",\r\n");
            str.Append("        success: function (data) {\r\n");
            str.Append("            if (data.type == \"3\") {\r\n");
            str.Append("                weui.alert(data.message);\r\n");
            str.Append("            } else {\r\n");
            str.Append("                $(\"#showToast\").css('display', 'none');\r\n");
            str.Append("                $(\"#showTJ\").css('display', 'block');\r\n");
            str.Append("                if ($toast.css('display') != 'none') return;\r\n");
            str.Append("                $toast.fadeIn(100);\r\n");
            str.Append("                setTimeout(function () {\r\n");
            str.Append("                $toast.fadeOut(100);\r\n");
            str.Append("                window.location.href = contentPath + \"/MyApply/Index?openId=\" + postData.OPEN_ID + \"&categoryId=\" + categoryId + \"&clientNos=\" + clientNos;\r\n");
            str.Append("                }, 1000);\r\n");
            str.Append("            }\r\n");
            str.Append("        }\r\n");
            str.Append("        });\r\n");
            str.Append("        }, 500);\r\n");
            str.Append("\r\n");
            str.Append("     }\r\n");
            str.Append("\r\n");
            // NoteDocShow fetches one note document synchronously by its id. It joins the
            // ViewBag.NodeDocPath prefix with NOTE_URL and opens the result in an iframe dialog,
            // reading top.contentPath where the rest of the script reads contentPath.
            str.Append("    function  NoteDocShow(nodeId) {\r\n");
            str.Append("        $.ajax({\r\n");
            str.Append("            url: top.contentPath + \"/NoteDoc/GetFormJson?v=@System.DateTime.Now.Ticks\",\r\n");
            str.Append("            data: { keyValue: nodeId },\r\n");
            str.Append("            type: \"get\",\r\n");
            str.Append("            dataType: \"json\",\r\n");
            str.Append("            async: false,\r\n");
            str.Append("            success: function (data) {\r\n");
            str.Append("                var pathUrl= '@ViewBag.NodeDocPath'+data.NOTE_URL;\r\n");
            str.Append("                WeUIDialog.iframe(pathUrl);\r\n");
            str.Append("            }\r\n");
            str.Append("        });\r\n");
            str.Append("    }\r\n");
            if (list != null)
            {
                str.Append("    //初始化百度地图\r\n");
                str.Append("    function initMap() {\r\n");
                str.Append("    var map = new BMap.Map(\"l-map\");\r\n");
                // The map starts at a fixed point with zoom 14. A successful browser geolocation
                // then adds a marker at the device position and pans the map there.
                str.Append("    var point = new BMap.Point(120.21937542, 30.25924446);\r\n");
                str.Append("    map.centerAndZoom(point, 14);\r\n");
                str.Append("    \r\n");
                str.Append("    var geolocation = new BMap.Geolocation();\r\n");
                str.Append("    geolocation.getCurrentPosition(function (r) {\r\n");
                str.Append("    if (this.getStatus() == BMAP_STATUS_SUCCESS) {\r\n");
                str.Append("        var mk = new BMap.Marker(r.point);\r\n");
                str.Append("        map.addOverlay(mk);\r\n");
                str.Append("        map.panTo(r.point);\r\n");
                str.Append("        // 创建地理编码实例\r\n");
                str.Append("        var myGeo = new BMap.Geocoder();\r\n");
                str.Append("        // 根据坐标得到地址描述\r\n");
                // Reverse geocoding writes the same address text into every collected address
                // field. A failed position lookup alerts with the status code instead.
                str.Append("        myGeo.getLocation(r.point, function (result) {\r\n");
                str.Append("            if (result) {\r\n");
                foreach (string fieldName in list.ToList())
                {
                    str.AppendFormat("              $(\"#{0}\").val(result.address);\r\n", (fieldName));
                }
                str.Append("            }\r\n");
                str.Append("    });\r\n");
                str.Append("    }\r\n");
                str.Append("    else {\r\n");
                str.Append("        alert('failed' + this.getStatus());\r\n");
                str.Append("    }\r\n");
                str.Append("    }, { enableHighAccuracy: true })\r\n");
                str.Append("    \r\n");
                str.Append("    }\r\n");
                str.Append("    \r\n");
                str.Append("    \r\n");
                // selectAddress opens the map picker page in a dialog, passing the id of the
                // address field to fill.
                str.Append("    function selectAddress(addressId) {\r\n");
                str.Append("        WeUIDialog.baidumap(contentPath+\"/BaiduMap/Index?addressId=\"+addressId);\r\n");
                str.Append("    }\r\n");
                str.Append("    \r\n");
                str.Append("    //关闭客户号绑定链接跳转\r\n");
                str.Append("    function CloseBinding(){\r\n");
                // CloseBinding leaves the form for Home/Index and passes clientNos under the query
                // name clientNo.
                str.Append("        window.location.href = contentPath + \"/Home/Index?openId=\" + openId + \"&clientNo=\" + clientNos;\r\n");
                str.Append("    }\r\n");
                str.Append("    \r\n");
                str.Append("    //跳转客户号绑定链接\r\n");
                str.Append("    function RedirectBinding() {\r\n");
                // weUrl is placed inside a double-quoted JavaScript string as given. It must
                // therefore contain no double quote or backslash to stay a valid literal.
                str.AppendFormat("        window.location.href = \"{0}\";\r\n", weUrl);
                str.Append("    }");
            }
            str.Append("\r\n");
            str.Append("    //根据客户号取得详细\r\n");
            // GetClientInfo loads details for the selected CLIENT_NO and copies CLIENT_NAME,
            // ADDRESS, TEL and MOBILE into elements with exactly those ids, skipping any id not on
            // the page. The response goes through JSON.parse, so it must arrive as JSON text.
            str.Append("    function GetClientInfo(){\r\n");
            str.Append("    //初始化原客户号信息\r\n");
            str.Append("        $.ajax({\r\n");
            str.Append("        url: contentPath + \"/TemplateApply/GetClientMisInfo?myClientNo=\" + $(\"#CLIENT_NO\").val(),\r\n");
            str.Append("        type: \"get\",\r\n");
            str.Append("        success: function (data) {\r\n");
            str.Append("            var dataObject = JSON.parse(data);\r\n");
            str.Append("            if ($(\"#CLIENT_NAME\").length > 0) {\r\n");
            str.Append("                $(\"#CLIENT_NAME\").val(dataObject.CLIENT_NAME);\r\n");
            str.Append("            }\r\n");
            str.Append("            if ($(\"#ADDRESS\").length > 0) {\r\n");
            str.Append("                $(\"#ADDRESS\").val(dataObject.ADDRESS);\r\n");
            str.Append("            }\r\n");
            str.Append("            if ($(\"#TEL\").length > 0) {\r\n");
            str.Append("                $(\"#TEL\").val(dataObject.TEL);\r\n");
            str.Append("            }\r\n");
            str.Append("            if ($(\"#MOBILE\").length > 0) {\r\n");
            str.Append("                $(\"#MOBILE\").val(dataObject.MOBILE);\r\n");
            str.Append("            }\r\n");
            str.Append("        }\r\n");
            str.Append("    })\r\n");
            str.Append("}\r\n");
            str.Append("</script>\r\n");
            str.Append("");
            // The method returns only the assembled text and writes nothing out itself.
            return str.ToString();
        }
    }
}
