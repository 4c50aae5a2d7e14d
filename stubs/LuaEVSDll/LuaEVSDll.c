/*
 * Stands in for the native Lua engine LuaEVSDll.dll that SysaLix.EVSLib.ScriptLua imports
 * (getFunctionNum, getFunctionName, executeScript, registerCommandCallBack), over Debian's Lua 5.4.
 * Each EVS command is a Lua function that calls back through the registered handler with the
 * command name and its argument text (the arguments joined by ':') in a buffer, and takes the
 * reply ("value:Type" for InputVariable) from the same buffer.
 */
#include <stdbool.h>
#include <stdlib.h>
#include <string.h>
#include <lua.h>
#include <lauxlib.h>
#include <lualib.h>

#define COMMAND_BUFF_LEN 10240

typedef void (*CommandHandler)(int nId, const char *szCommand, char *szRtBuff, int nBuffLen);

static CommandHandler s_handler;

static const char *s_functions[] = {
    "InputVariable", "OutputString", "OutputBool", "OutputInteger", "OutputFloat", "DebugMessage"
};

int getFunctionNum(void)
{
    return (int)(sizeof(s_functions) / sizeof(s_functions[0]));
}

const char *getFunctionName(int pos)
{
    return pos >= 0 && pos < getFunctionNum() ? s_functions[pos] : NULL;
}

void registerCommandCallBack(CommandHandler fnCb)
{
    s_handler = fnCb;
}

/* Pushes the reply of InputVariable as the Lua value its type names; nil when it is empty. */
static int pushReply(lua_State *L, char *reply)
{
    char *colon = strrchr(reply, ':');
    if (reply[0] == 0 || colon == NULL)
    {
        lua_pushnil(L);
        return 1;
    }
    *colon = 0;
    const char *type = colon + 1;
    if (strcmp(type, "String") == 0)
    {
        lua_pushstring(L, reply);
    }
    else if (strcmp(type, "Boolean") == 0)
    {
        lua_pushboolean(L, strcmp(reply, "true") == 0);
    }
    else if (lua_stringtonumber(L, reply) == 0)
    {
        lua_pushnil(L);
    }
    return 1;
}

/* The Lua function of one command; upvalues: the script's id and the command name. */
static int command(lua_State *L)
{
    int id = (int)lua_tointeger(L, lua_upvalueindex(1));
    const char *name = lua_tostring(L, lua_upvalueindex(2));
    int n = lua_gettop(L);
    luaL_Buffer b;
    luaL_buffinit(L, &b);
    for (int i = 1; i <= n; i++)
    {
        if (i > 1)
        {
            luaL_addchar(&b, ':');
        }
        luaL_tolstring(L, i, NULL);
        luaL_addvalue(&b);
    }
    luaL_pushresult(&b);

    char *buff = lua_newuserdatauv(L, COMMAND_BUFF_LEN, 0);
    strncpy(buff, lua_tostring(L, -2), COMMAND_BUFF_LEN - 1);
    buff[COMMAND_BUFF_LEN - 1] = 0;
    if (s_handler != NULL)
    {
        s_handler(id, name, buff, COMMAND_BUFF_LEN);
    }
    return strcmp(name, "InputVariable") == 0 ? pushReply(L, buff) : 0;
}

/* Runs the script in a new Lua state; its error message, or an empty text, goes into puchBuff. */
bool executeScript(int nLuaid, const char *szScript, char *puchBuff, int nBuffLen)
{
    lua_State *L = luaL_newstate();
    luaL_openlibs(L);
    for (int i = 0; i < getFunctionNum(); i++)
    {
        lua_pushinteger(L, nLuaid);
        lua_pushstring(L, s_functions[i]);
        lua_pushcclosure(L, command, 2);
        lua_setglobal(L, s_functions[i]);
    }
    bool ok = luaL_loadstring(L, szScript) == LUA_OK && lua_pcall(L, 0, 0, 0) == LUA_OK;
    if (nBuffLen > 0)
    {
        strncpy(puchBuff, ok ? "" : luaL_tolstring(L, -1, NULL), nBuffLen - 1);
        puchBuff[nBuffLen - 1] = 0;
    }
    lua_close(L);
    return ok;
}
