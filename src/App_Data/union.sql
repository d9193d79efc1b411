-- Schema of the click database (UnConn/UnPath in Web.config): visits from members' links and
-- clicks on member ads. The start script makes App_Data/union.db from this file when it is missing.
CREATE TABLE Nt_ClickIn (Id INTEGER PRIMARY KEY AUTOINCREMENT, UserID INTEGER, ClcikNum INTEGER DEFAULT 0, AddPoint INTEGER DEFAULT 0,
  ClickIP TEXT, TheDate DATETIME DEFAULT (date('now','localtime')));
CREATE TABLE Nt_ClickOut (Id INTEGER PRIMARY KEY AUTOINCREMENT, UserID INTEGER, ClcikNum INTEGER DEFAULT 0, AddPoint INTEGER DEFAULT 0,
  ClickIP TEXT, TheDate DATETIME DEFAULT (date('now','localtime')));
