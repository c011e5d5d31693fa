# Stand-in for WeChat's official-account API server (api.weixin.qq.com), which can't be reached here.
# Python 3 standard library only; listens on 127.0.0.1.
# python3 weixin_api.py --port 18081 --appid APPID --secret SECRET --users users.json
import argparse
import email.parser
import email.policy
import hashlib
import json
import secrets
import threading
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

LOCK = threading.Lock()
STATE = {"tokens": {}, "menu": None, "media": {}, "news": {}, "images": {}, "sends": [], "next_msg_id": 1000000001}


class ApiError(Exception):
    def __init__(self, errcode, errmsg):
        super().__init__(errmsg)
        self.errcode, self.errmsg = errcode, errmsg


def new_media_id():
    return secrets.token_urlsafe(48)


def read_media(handler, body):
    ctype = handler.headers.get("Content-Type", "")
    if not ctype.startswith("multipart/form-data"):
        raise ApiError(41005, "media data missing")
    msg = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(
        b"Content-Type: " + ctype.encode() + b"\r\n\r\n" + body)
    for part in msg.iter_parts():
        if part.get_param("name", header="content-disposition") == "media":
            data = part.get_payload(decode=True) or b""
            if data:
                return part.get_filename() or "", data
    raise ApiError(41005, "media data missing")


def read_json(body):
    try:
        data = json.loads(body.decode("utf-8"))
    except ValueError:
        raise ApiError(47001, "data format error")
    if not isinstance(data, dict):
        raise ApiError(47001, "data format error")
    return data


def check_message(data):
    msgtype = data.get("msgtype")
    if not isinstance(data.get(msgtype), dict):
        raise ApiError(40008, "invalid message type")
    media_id = data[msgtype].get("media_id")
    store = STATE["news"] if msgtype == "mpnews" else STATE["media"]
    if media_id not in store:
        raise ApiError(40007, "invalid media_id")
    return msgtype, media_id


def token(q):
    if q.get("grant_type") != "client_credential":
        raise ApiError(40002, "invalid grant_type")
    if q.get("appid") != ARGS.appid:
        raise ApiError(40013, "invalid appid")
    if q.get("secret") != ARGS.secret:
        raise ApiError(40125, "invalid appsecret")
    tok = secrets.token_urlsafe(96)
    now = int(time.time())
    STATE["tokens"] = {t: exp for t, exp in STATE["tokens"].items() if exp > now}
    STATE["tokens"][tok] = now + 7200
    return {"access_token": tok, "expires_in": 7200}


def menu_create(q, h, body):
    data = read_json(body)
    buttons = data.get("button")
    if not isinstance(buttons, list) or not 1 <= len(buttons) <= 3:
        raise ApiError(40016, "invalid button size")
    for b in buttons:
        subs = b.get("sub_button") or []
        if not b.get("name") or len(subs) > 5:
            raise ApiError(40017, "invalid button type")
        for s in [b] if not subs else subs:
            if s.get("type") == "click" and not s.get("key"):
                raise ApiError(40019, "invalid button key size")
            if s.get("type") == "view" and not s.get("url"):
                raise ApiError(40023, "invalid sub button url size")
            if s.get("type") not in ("click", "view"):
                raise ApiError(40017, "invalid button type")
    STATE["menu"] = {"button": buttons}
    return {"errcode": 0, "errmsg": "ok"}


def menu_delete(q, h, body):
    STATE["menu"] = None
    return {"errcode": 0, "errmsg": "ok"}


def media_upload(q, h, body):
    mtype = q.get("type")
    if mtype != "image":
        raise ApiError(40004, "invalid media type")
    name, data = read_media(h, body)
    mid, now = new_media_id(), int(time.time())
    STATE["media"][mid] = {"type": mtype, "filename": name, "size": len(data),
                           "md5": hashlib.md5(data).hexdigest(), "created_at": now}
    return {"type": mtype, "media_id": mid, "created_at": now}


def media_uploadnews(q, h, body):
    articles = read_json(body).get("articles")
    if not isinstance(articles, list) or not articles:
        raise ApiError(44003, "empty news data")
    if len(articles) > 8:
        raise ApiError(45008, "article size out of limit")
    for a in articles:
        if a.get("thumb_media_id") not in STATE["media"]:
            raise ApiError(40007, "invalid media_id")
        if not a.get("title"):
            raise ApiError(44003, "empty news data")
        if not a.get("content"):
            raise ApiError(44004, "empty content")
    mid, now = new_media_id(), int(time.time())
    STATE["news"][mid] = {"articles": articles, "created_at": now}
    return {"type": "news", "media_id": mid, "created_at": now}


def media_uploadimg(q, h, body):
    name, data = read_media(h, body)
    url = "http://mmbiz.qpic.cn/mmbiz/" + secrets.token_hex(16) + "/0"
    STATE["images"][url] = {"filename": name, "size": len(data), "md5": hashlib.md5(data).hexdigest()}
    return {"url": url}


def material_del(q, h, body):
    mid = read_json(body).get("media_id")
    for store in (STATE["media"], STATE["news"]):
        if mid in store:
            del store[mid]
            return {"errcode": 0, "errmsg": "ok"}
    raise ApiError(40007, "invalid media_id")


def user_info(q, h, body):
    openid = q.get("openid", "")
    if openid not in USERS:
        raise ApiError(40003, "invalid openid")
    return dict(USERS[openid], openid=openid)


def mass_preview(q, h, body):
    data = read_json(body)
    msgtype, media_id = check_message(data)
    touser, towxname = data.get("touser"), data.get("towxname")
    if touser and touser not in USERS or not touser and not towxname:
        raise ApiError(40003, "invalid openid")
    STATE["sends"].append({"kind": "preview", "touser": touser, "towxname": towxname, "msgtype": msgtype,
                           "media_id": media_id, "time": int(time.time())})
    return {"errcode": 0, "errmsg": "preview success"}


def mass_sendall(q, h, body):
    data = read_json(body)
    msgtype, media_id = check_message(data)
    flt = data.get("filter")
    if not isinstance(flt, dict) or not flt.get("is_to_all") and not flt.get("group_id"):
        raise ApiError(40050, "invalid filter")
    msg_id = STATE["next_msg_id"]
    STATE["next_msg_id"] += 1
    STATE["sends"].append({"kind": "sendall", "filter": flt, "msgtype": msgtype, "media_id": media_id,
                           "msg_id": msg_id, "time": int(time.time())})
    return {"errcode": 0, "errmsg": "send job submission success", "msg_id": msg_id}


ROUTES = {
    ("GET", "/cgi-bin/menu/delete"): menu_delete,
    ("GET", "/cgi-bin/user/info"): user_info,
    ("POST", "/cgi-bin/menu/create"): menu_create,
    ("POST", "/cgi-bin/media/upload"): media_upload,
    ("POST", "/cgi-bin/media/uploadnews"): media_uploadnews,
    ("POST", "/cgi-bin/media/uploadimg"): media_uploadimg,
    ("POST", "/cgi-bin/material/del_material"): material_del,
    ("POST", "/cgi-bin/message/mass/preview"): mass_preview,
    ("POST", "/cgi-bin/message/mass/sendall"): mass_sendall,
}


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, obj):
        data = json.dumps(obj, ensure_ascii=False).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json; encoding=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def handle_any(self, method):
        url = urlsplit(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)) if method == "POST" else b""
        with LOCK:
            if method == "GET" and url.path == "/_state":
                return self.answer(200, STATE)
            try:
                if method == "GET" and url.path == "/cgi-bin/token":
                    result = token(q)
                else:
                    route = ROUTES.get((method, url.path))
                    if route is None:
                        return self.answer(404, {"errcode": 40066, "errmsg": "invalid url"})
                    if STATE["tokens"].get(q.get("access_token"), 0) <= time.time():
                        raise ApiError(40001, "invalid credential, access_token is invalid or not latest")
                    result = route(q, self, body)
            except ApiError as e:
                result = {"errcode": e.errcode, "errmsg": e.errmsg}
        self.answer(200, result)

    def do_GET(self):
        self.handle_any("GET")

    def do_POST(self):
        self.handle_any("POST")


if __name__ == "__main__":
    p = argparse.ArgumentParser(description="WeChat API stand-in")
    p.add_argument("--port", type=int, default=18081)
    p.add_argument("--appid", required=True)
    p.add_argument("--secret", required=True)
    p.add_argument("--users", required=True, help="JSON file: openid -> user info")
    ARGS = p.parse_args()
    with open(ARGS.users, encoding="utf-8") as f:
        USERS = json.load(f)
    ThreadingHTTPServer(("127.0.0.1", ARGS.port), Handler).serve_forever()
