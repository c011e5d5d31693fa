// 后台公用脚本
function goJump(url) {
    window.location.href = url;
}

// 模板管理: 新建目录/文件, 目录/文件更名
function js_tlEdit(act, baseUrl, oldName) {
    var name = prompt(oldName == "" ? "请输入新的名称:" : "请输入[" + oldName + "]的新名称:", oldName);
    if (name == null || name == "") {
        return;
    }
    var url = "?act=" + act + "&baseurl=" + encodeURIComponent(baseUrl);
    switch (act) {
        case "mkdir": url += "&mkdirname=" + encodeURIComponent(name); break;
        case "mkfile": url += "&mkfilename=" + encodeURIComponent(name); break;
        case "redir": url += "&olddirname=" + encodeURIComponent(oldName) + "&redirname=" + encodeURIComponent(name); break;
        case "refile": url += "&oldfilename=" + encodeURIComponent(oldName) + "&refilename=" + encodeURIComponent(name); break;
    }
    goJump(url);
}

// 微信推送: 从文章编号列表中删除一篇
function js_WeiXinConDel(id) {
    var box = document.getElementById("txtPushMsgIDList");
    var list = box.value.split(",");
    var left = [];
    for (var i = 0; i < list.length; i++) {
        if (list[i] != "" && list[i] != String(id)) {
            left.push(list[i]);
        }
    }
    box.value = left.join(",");
}
