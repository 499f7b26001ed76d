# Stand-in for the native engine, which can't be had: writes exports.h (every export the SDK declares) and plain.c (those standin.c leaves out).
import re, glob, os, subprocess, sys, tempfile
here = os.path.dirname(os.path.abspath(__file__))
src = sys.argv[1] if len(sys.argv) > 1 else os.path.join(here, '../../Horizon.Client.SDK/src')
structs = {'HzSize': 'HzSize', 'HzHotKey': 'HzHotKey', 'HzUsbDeviceEnumResult': 'HzUsbDeviceEnumResult', 'HorizonTlsVerRange': 'HzTlsVerRange'}
cbs = {'HorizonEventDelegate': 'HzEventCb', 'HorizonCdsEventDelegate': 'HzEventCb', 'HorizonLogHandler': 'HzLogCb', 'HorizonInvokable': 'HzInvokeCb', 'ProcessDataFunc': 'HzForeachCb', 'HzList.ProcessDataFunc': 'HzForeachCb'}
prims = {'void': 'void', 'int': 'int32_t', 'uint': 'uint32_t', 'ulong': 'uint64_t', 'UInt16': 'uint16_t', 'double': 'double'}
def ctype(t, ret=False, marshal=''):
    t = re.sub(r'/\*.*?\*/|\[[A-Za-z][^\]]*\]', '', t).strip().rstrip('?')
    if t == 'bool': return 'bool' if ret and 'MarshalAs' in marshal else 'int32_t'
    if t == 'string': return 'const char*'
    if t in prims: return prims[t]
    if t in structs: return structs[t]
    if t in cbs: return cbs[t]
    if t in ('nint', 'IntPtr', 'HorizonSessionHandle') or t.endswith(('*', '[]', '>')): return 'void*'
    return 'int32_t'  # enums
decls = {}
for f in sorted(glob.glob(os.path.join(src, '**/*.cs'), recursive=True)):
    t = re.sub(r'//[^\n]*', '', open(f, encoding='utf-8-sig').read())
    for m in re.finditer(r'((?:\[[^\]]*(?:\[[^\]]*\][^\]]*)*\]\s*)+)((?:(?:public|internal|private|static|extern|unsafe|partial|new)\s+)+)([^;{}()]+?)\s+(\w+)\s*\(([^;{}]*)\)\s*;', t):
        attrs, _, ret, name, params = m.groups()
        if 'DllImport' not in attrs and 'LibraryImport' not in attrs: continue
        ep = re.search(r'EntryPoint\s*=\s*"(\w+)"', attrs)
        rm = re.search(r'return:([^\]]*)', attrs)
        ps = [p.strip() for p in re.split(r',(?![^\[]*\])', params) if p.strip()]
        args = ', '.join(ctype(p.rsplit(' ', 1)[0]) for p in ps) or 'void'
        decls.setdefault(ep.group(1) if ep else name, (ctype(ret, True, rm.group(1) if rm else ''), args))
with open(os.path.join(here, 'exports.h'), 'w') as h:
    h.write('// Stand-in for the native engine, which can\'t be had: the exports the SDK declares (gen_plain.py keeps them in step with it).\n#pragma once\n#include <stdbool.h>\n#include <stdint.h>\n')
    h.write('typedef struct { int32_t width, height; } HzSize;\ntypedef struct { uint32_t key, modifier; } HzHotKey;\n'
            'typedef struct { int32_t usbSessionState; void* usbDeviceList; } HzUsbDeviceEnumResult;\ntypedef struct { int32_t minVer, maxVer; } HzTlsVerRange;\n'
            'typedef void (*HzEventCb)(int32_t event, void* args, void* userData);\ntypedef void (*HzLogCb)(const char* domain, int32_t level, const char* message);\n'
            'typedef void (*HzInvokeCb)(void* userData);\ntypedef int32_t (*HzForeachCb)(void* data, void* userData);\n')
    for n, (r, a) in sorted(decls.items()): h.write(f'{r} {n}({a});\n')
obj = os.path.join(tempfile.mkdtemp(), 'standin.o')
subprocess.run(['gcc', '-c', '-fPIC', '-o', obj, os.path.join(here, 'standin.c')], check=True)
real = set(l.split()[-1] for l in subprocess.run(['nm', '--defined-only', '-g', obj], capture_output=True, text=True).stdout.splitlines())
with open(os.path.join(here, 'plain.c'), 'w') as c:
    c.write('// Stand-in for the native engine, which can\'t be had: the exports with no behaviour here (gen_plain.py keeps them in step with the SDK).\n#include <string.h>\n#include "exports.h"\n')
    for n, (r, a) in sorted(decls.items()):
        if n in real: continue
        names = ', '.join(f'{t} a{i}' for i, t in enumerate(a.split(', '))) if a != 'void' else 'void'
        body = '' if r == 'void' else ' return (void*)0;' if r.endswith('*') else f' {r} r; memset(&r, 0, sizeof r); return r;' if r in structs.values() else ' return 0;'
        c.write(f'{r} {n}({names}) {{{body} }}\n')
print(len(decls), 'exports,', len(decls) - len(real & set(decls)), 'plain')
