"""Stand-in for the ordering back end (a server that cannot be had here).

Serves the back-end API that the service calls, and SQS and S3 through moto's in-process server,
all on one port of 127.0.0.1. State comes from a JSON file of restaurants and from requests;
everything the service sends is written under the data folder:
  completes/<order id>, set_id/<order id>, track/<order id>, confirm/<order id>  (one line a call)
  uploads/<restaurant id>/<kind>-<n>.json   (POSTs to api/pos/data)
  s3/<bucket>/<key>                          (PUTs through the presigned URLs)
  requests.log                               (every request: method and path)
POST /stub/orders/<rid> with an order JSON places a new order and queues it for the restaurant's devices.

  python3 orderhub.py --port 5050 --data DIR [--restaurants restaurants.json]
"""
import argparse, io, json, os, sys, threading, time
import xml.etree.ElementTree as ET

try:
    import flask_cors  # noqa: F401  moto's server imports it
except ImportError:
    sys.path.append("/usr/lib/python3/dist-packages")

import boto3
from flask import Flask, request, Response
from moto.moto_server.werkzeug_app import DomainDispatcherApplication, create_backend_app
from werkzeug.serving import run_simple

REGION = "us-east-1"
BUCKET = "orderhub-menus"

app = Flask(__name__)
state = {"restaurants": {}, "completed": set(), "queues": {}, "counter": 0}
lock = threading.Lock()
queue_lock = threading.Lock()  # queue creation and order placement, so each order is queued once
args = None


def data_path(*parts):
    path = os.path.join(args.data, *parts)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    return path


def record(folder, name, line):
    with lock, open(data_path(folder, name), "a") as f:
        f.write(line + "\n")


def restaurant(rid):
    r = state["restaurants"].get(rid)
    if r is None or request.args.get("secret") != r["secret"]:
        return None
    return r


def find_order(oid):
    for r in state["restaurants"].values():
        for o in r["orders"]:
            if str(o["id"]) == str(oid):
                return r, o
    return None, None


def aws():
    kw = dict(region_name=REGION, endpoint_url=args.base, aws_access_key_id="stub", aws_secret_access_key="stub")
    return boto3.client("sqs", **kw), boto3.client("s3", **kw)


def queue_order(rid, order):
    sqs, _ = aws()
    for url in state["queues"].get(rid, {}).values():
        sqs.send_message(QueueUrl=url, MessageBody=json.dumps(order))


@app.route("/admin/api/pos/type/<rid>")
def pos_type(rid):
    r = restaurant(rid)
    return r["pos_type"] if r else "Invalid API Secret"


@app.route("/api/pos/settings/<rid>")
def pos_settings(rid):
    r = restaurant(rid)
    return Response(json.dumps(r.get("pos_settings", {})), mimetype="application/json") if r else "Invalid API Secret"


@app.route("/api/restaurants/<rid>/orders/pending")
def pending(rid):
    r = restaurant(rid)
    if r is None:
        return "Invalid API Secret"
    orders = [o for o in r["orders"] if str(o["id"]) not in state["completed"]]
    return Response(json.dumps({"orders": orders}), mimetype="application/json")


@app.route("/api/restaurants/<rid>/orders/<oid>/complete")
def complete(rid, oid):
    r = restaurant(rid)
    if r is None:
        return "Invalid API Secret"
    if not any(str(o["id"]) == oid for o in r["orders"]):
        return "Order not found"
    state["completed"].add(oid)
    record("completes", oid, "%s type=%s" % (rid, request.args.get("type")))
    return "Success"


@app.route("/admin/api/pos/order/<oid>")
def pos_order(oid):
    r, o = find_order(oid)
    if r is None or request.args.get("secret") != r["secret"]:
        return "Invalid API Secret"
    return positouch_text(o) if r["pos_type"] == "positouch" else order_xml(o, *XML_TAGS.get(r["pos_type"], XML_TAGS["focus"]))


# The order as the POS's own format names it: root, order id, item's pos id, option's pos id.
# Focus XML serves every type that has no format of its own.
XML_TAGS = {"focus": ("Order", "OrderId", "MenuItemPLU", "PLU"),
            "speedline": ("OrderRequestMessage", "ExternalOrderID", "ID", "ID")}


def order_xml(o, root_tag, id_tag, item_tag, option_tag):
    root = ET.Element(root_tag)
    ET.SubElement(root, id_tag).text = str(o["id"])
    for i in o.get("items", []):
        item = ET.SubElement(root, "Item")
        for tag, key in ((item_tag, "pos"), ("Quantity", "quantity"), ("Name", "name"), ("Note", "notes")):
            ET.SubElement(item, tag).text = str(i.get(key) or "")
        for op in i.get("options", []):
            modifier = ET.SubElement(item, "Modifier")
            ET.SubElement(modifier, option_tag).text = str(op.get("pos") or "")
            ET.SubElement(modifier, "Name").text = str(op.get("name") or "")
    return ET.tostring(root, encoding="unicode")


def positouch_text(o):
    lines = ["ORDER %s" % o["id"]]
    for i in o.get("items", []):
        lines.append("ITEM %s %s %s" % (i.get("quantity"), i.get("pos"), i.get("name")))
        lines += ["  OPTION %s %s" % (op.get("pos"), op.get("name")) for op in i.get("options", [])]
        if i.get("notes"):
            lines.append("  NOTE %s" % i["notes"])
    return "\n".join(lines) + "\n"


@app.route("/admin/api/pos/confirm/<oid>", methods=["POST"])
def confirm(oid):
    query = "&".join("%s=%s" % kv for kv in request.args.items() if kv[0] != "secret")
    record("confirm", oid, "%s %s" % (query, request.get_data(as_text=True).replace("\n", "\\n")))
    return "Success"


@app.route("/api/pos/set_id/<oid>", methods=["POST"])
def set_id(oid):
    record("set_id", oid, request.form.get("pos_id", ""))
    return "Success"


@app.route("/api/orders/track/<oid>", methods=["POST"])
def track(oid):
    record("track", oid, request.form.get("status", ""))
    return "Success"


@app.route("/api/pos/queue/<rid>")
def queue(rid):
    r = restaurant(rid)
    if r is None:
        return "Invalid API Secret"
    device = request.args.get("device") or "device"
    sqs, _ = aws()
    name = "orders-%s-%s" % (rid, "".join(c for c in device if c.isalnum() or c in "-_")[:40])
    with queue_lock:
        url = state["queues"].setdefault(rid, {}).get(name)
        if url is None:
            url = sqs.create_queue(QueueName=name, Attributes={"VisibilityTimeout": "120"})["QueueUrl"]
            for o in r["orders"]:
                if str(o["id"]) not in state["completed"]:
                    sqs.send_message(QueueUrl=url, MessageBody=json.dumps(o))
            state["queues"][rid][name] = url
    record("queues", rid, "%s type=%s device=%s" % (name, request.args.get("type"), device))
    return Response(json.dumps({"queue_url": url, "region": REGION, "access_key": "stub", "secret_key": "stub"}),
                    mimetype="application/json")


@app.route("/api/pos/menu/upload_url/<rid>")
def upload_url(rid):
    if restaurant(rid) is None:
        return "Invalid API Secret"
    _, s3 = aws()
    with lock:
        state["counter"] += 1
        key = "%s/menu-%d-%d" % (rid, int(time.time()), state["counter"])
    return s3.generate_presigned_url("put_object", Params={"Bucket": BUCKET, "Key": key}, ExpiresIn=3600)


@app.route("/api/pos/data/<rid>/<kind>", methods=["POST"])
def pos_data(rid, kind):
    if restaurant(rid) is None:
        return "Invalid API Secret"
    with lock:
        state["counter"] += 1
        n = state["counter"]
    with open(data_path("uploads", rid, "%s-%d.json" % (kind, n)), "wb") as f:
        f.write(request.get_data())
    return "Success"


@app.route("/stub/orders/<rid>", methods=["POST"])
def place_order(rid):
    r = state["restaurants"].get(rid)
    if r is None:
        return "Unknown restaurant", 404
    order = request.get_json(force=True)
    order.setdefault("restaurant", rid)
    with queue_lock:
        r["orders"].append(order)
        queue_order(rid, order)
    record("placed", str(order["id"]), rid)
    return "Success"


def main():
    global args
    p = argparse.ArgumentParser()
    p.add_argument("--port", type=int, default=5050)
    p.add_argument("--data", required=True)
    p.add_argument("--restaurants", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "restaurants.json"))
    args = p.parse_args()
    args.base = "http://127.0.0.1:%d" % args.port
    os.makedirs(args.data, exist_ok=True)
    with open(args.restaurants) as f:
        for r in json.load(f)["restaurants"]:
            r.setdefault("orders", [])
            for o in r["orders"]:
                o.setdefault("restaurant", r["id"])
            state["restaurants"][r["id"]] = r
    moto = DomainDispatcherApplication(create_backend_app)
    own = ("/api/", "/admin/", "/stub/")

    def dispatch(environ, start_response):
        path = environ.get("PATH_INFO", "")
        with lock, open(data_path("requests.log"), "a") as f:
            f.write("%s %s?%s\n" % (environ["REQUEST_METHOD"], path, environ.get("QUERY_STRING", "")))
        if path.startswith(own):
            return app(environ, start_response)
        if environ["REQUEST_METHOD"] == "PUT" and path.startswith("/" + BUCKET + "/"):
            body = environ["wsgi.input"].read(int(environ.get("CONTENT_LENGTH") or 0))
            with open(data_path("s3", path.lstrip("/")), "wb") as f:
                f.write(body)
            environ["wsgi.input"] = io.BytesIO(body)
        return moto(environ, start_response)

    def setup():
        time.sleep(1)
        aws()[1].create_bucket(Bucket=BUCKET)
        open(data_path("ready"), "w").close()

    threading.Thread(target=setup, daemon=True).start()
    run_simple("127.0.0.1", args.port, dispatch, threaded=True)


if __name__ == "__main__":
    main()
