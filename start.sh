#!/usr/bin/env bash
# Starts the site on this machine: the database file (from the T-SQL schema, through the SQL Server stand-in),
# the WeChat API stand-in (on PORT+1, written into web.config as WeixinApiHost), the FastCGI server (Mono's ASP.NET) and nginx.
# ./start.sh        start everything, print the site's address
# ./start.sh stop   stop what a start left running
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
WEB=$ROOT/vallaTro.Web/src
RUN=$ROOT/run
PORT=${PORT:-18080}
WXPORT=$((PORT + 1))
mkdir -p "$RUN"
stop() {
  for p in nginx fastcgi weixin; do
    [ -f "$RUN/$p.pid" ] || continue
    pid=$(cat "$RUN/$p.pid")
    kill "$pid" 2>/dev/null || true
    for i in $(seq 1 100); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
    kill -9 "$pid" 2>/dev/null || true
    rm -f "$RUN/$p.pid"
  done
}
stop
[ "$1" = "stop" ] && exit 0
export MONO_IOMAP=all
if [ ! -f "$WEB/App_Data/vallaTro.db" ]; then
  mono "$WEB/bin/SqlServerStandIn.exe" "$WEB/App_Data/vallaTro.db" "$WEB/App_Data/vallaTro.sql"
fi
sed -i "s#\(key=\"WeixinApiHost\" value=\"\)[^\"]*#\1http://127.0.0.1:$WXPORT#" "$WEB/web.config"
wx() { sed -n "s/.*<$1><!\[CDATA\[\(.*\)\]\]><\/$1>.*/\1/p" "$WEB/config/weixin.config"; }
python3 "$ROOT/stubs/weixin-api/weixin_api.py" --port $WXPORT --appid "$(wx WeiXinAppID)" --secret "$(wx WeiXinAppSecret)" \
  --users "$ROOT/stubs/weixin-api/users.json" >"$RUN/weixin.log" 2>&1 &
echo $! >"$RUN/weixin.pid"
fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:$((PORT + 10)) >"$RUN/fastcgi.log" 2>&1 &
echo $! >"$RUN/fastcgi.pid"
sed -e "s#@RUN@#$RUN#g" -e "s#@WEB@#$WEB#g" -e "s#@PORT@#$PORT#g" -e "s#@FCGI@#$((PORT + 10))#g" "$ROOT/nginx.conf" >"$RUN/nginx.conf"
nginx -c "$RUN/nginx.conf" -p "$RUN"
for i in $(seq 1 120); do
  curl -sf -o /dev/null "http://127.0.0.1:$PORT/error.aspx" && echo "http://127.0.0.1:$PORT/" && exit 0
  sleep 1
done
echo "the site did not answer; see $RUN/fastcgi.log" >&2
exit 1
