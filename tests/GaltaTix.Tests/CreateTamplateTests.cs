/*
 * Checks the Razor page text that CreateTamplate.SetContent generates for a category. The category
 * has one field of each HTML_ELEMENT kind used, one required upload and one note document, and a
 * redirect URL is passed as the second argument. The expected snippets pin exact markup, including
 * CRLF line ends and indentation in the generated script, so any spacing change in the generator
 * breaks them.
 */
using System.Collections.Generic;
using GaltaTix.Entity;
using GaltaTix.Util;
using Xunit;

namespace GaltaTix.Tests
{
    public class CreateTamplateTests
    {
        [Fact]
        public void SetContentWritesFieldsUploadsAndNotes()
        {
            var category = new CategoryEntity
            {
                CATEGORY_NAME = "过户申请",
                FormFileldList = new List<FormFileldEntity>
                {
                    new FormFileldEntity { FIELD_NAME = "MOBILE", FIELD_TITLE = "手机", HTML_ELEMENT = 0, FIELD_RULE = 1, IS_REQUIRED = true, CHECK_TIP = "请填写11位手机号" },
                    new FormFileldEntity { FIELD_NAME = "REMARK", FIELD_TITLE = "备注", HTML_ELEMENT = 1, CHECK_TIP = "选填" },
                    new FormFileldEntity { FIELD_NAME = "NEW_ID_CARD_TYPE", FIELD_TITLE = "证件类型", HTML_ELEMENT = 2 },
                    new FormFileldEntity { FIELD_NAME = "REPAIR_TYPE", FIELD_TITLE = "维修类型", HTML_ELEMENT = 4 },
                },
                UploadFileList = new List<UploadFileEntity> { new UploadFileEntity { UPLOAD_FILE_ID = 7, FILE_NAME = "身份证", IS_REQUIRED = true } },
                NoteDocList = new List<NoteDocEntity> { new NoteDocEntity { NOTE_DOC_ID = 3, NOTE_TITLE = "办理须知" } },
            };

            // The second argument becomes the window.location.href target after a submission.
            string html = CreateTamplate.SetContent(category, "http://127.0.0.1/bind");

            Assert.Contains("ViewBag.Title = \"过户申请\"", html);
            Assert.Contains("<label class=\"weui-label\">手机<font color=\"red\">*</font></label>", html);
            Assert.Contains("<input id=\"MOBILE\" name=\"MOBILE\" class=\"weui-input\" type=\"number\"", html);
            // FIELD_RULE 1 on MOBILE gives a number input with a length-11 check that shows
            // CHECK_TIP, and IS_REQUIRED adds the red star.
            Assert.Contains("if ($(\"#MOBILE\").val().length != 11) {\r\n            slock = true; return weui.topTips('请填写11位手机号');", html);
            Assert.Contains("<input id=\"REMARK\" name=\"REMARK\" class=\"weui-input\" type=\"text\" placeholder=\"选填\">", html);
            // Element kind 2 writes fixed option markup. Kind 4 loads its items from the
            // dictionary endpoint keyed by the field name.
            Assert.Contains("<option value=\"4\">临时身份证</option>", html);
            Assert.Contains("/Dict/GetDictItemJson?keyValue=REPAIR_TYPE", html);
            // Upload id 7 gives the div UL7 and a check requiring at least one file in
            // uploader-UL7, with the message "请上传" followed by FILE_NAME.
            Assert.Contains("<div id=\"UL7\"></div>", html);
            Assert.Contains("if ($(\"#uploader-UL7 ul li\").length < 1) {\r\n            slock = true; return weui.topTips('请上传身份证');", html);
            Assert.Contains("onclick=\"NoteDocShow('3');\"> 《办理须知》 </a>", html);
            Assert.Contains("style=\"display: none;\" onclick=\"SubmitForm()\"", html);
            Assert.Contains("            NEW_ID_CARD_TYPE: NEW_ID_CARD_TYPE,\r\n", html);
            Assert.Contains("window.location.href = \"http://127.0.0.1/bind\";", html);

            // With the note and upload lists present, the submit button is rendered hidden. With
            // both lists null, it is rendered with display block, and the null lists must not make
            // SetContent throw.
            category.NoteDocList = null;
            category.UploadFileList = null;
            Assert.Contains("style=\"display: block;\" onclick=\"SubmitForm()\"", CreateTamplate.SetContent(category, ""));
        }
    }
}
