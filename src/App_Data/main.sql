-- Schema of the site's main database (ConnStr/dbPath in Web.config). The start script makes
-- App_Data/main.db from this file when it is missing.
CREATE TABLE Nt_Info (Id INTEGER PRIMARY KEY AUTOINCREMENT, Title TEXT, TheArea TEXT, BigClass INTEGER, ClassID INTEGER,
  ClassName TEXT, PicPath TEXT, Content TEXT, Contact TEXT, LxType TEXT, ShTF INTEGER DEFAULT 0, TjTF INTEGER DEFAULT 0,
  AddUser TEXT, AddIp TEXT, AddTime DATETIME DEFAULT (datetime('now','localtime')), Views INTEGER DEFAULT 0, Digs INTEGER DEFAULT 0);
CREATE TABLE Nt_Shop (Id INTEGER PRIMARY KEY AUTOINCREMENT, Title TEXT, TheArea TEXT, BigClass INTEGER, ClassID INTEGER,
  ClassName TEXT, PicPath TEXT, Content TEXT, Address TEXT, LxTel TEXT, OpenTime TEXT, ShTF INTEGER DEFAULT 0, TjTF INTEGER DEFAULT 0,
  AddUser TEXT, AddIp TEXT, AddTime DATETIME DEFAULT (datetime('now','localtime')), Views INTEGER DEFAULT 0);
CREATE TABLE Nt_Tour (Id INTEGER PRIMARY KEY AUTOINCREMENT, Title TEXT, TheArea TEXT, PicPath TEXT, Content TEXT, AddRess TEXT,
  LxTel TEXT, Tickets TEXT, Traffic TEXT, AddTime DATETIME DEFAULT (datetime('now','localtime')), Views INTEGER DEFAULT 0);
CREATE TABLE Nt_ReInfo (Id INTEGER PRIMARY KEY AUTOINCREMENT, InfoID INTEGER, InfoTitle TEXT, Content TEXT, AddIp TEXT,
  AddTime DATETIME DEFAULT (datetime('now','localtime')));
CREATE TABLE Nt_ReShop (Id INTEGER PRIMARY KEY AUTOINCREMENT, InfoID INTEGER, InfoTitle TEXT, Content TEXT, AddIp TEXT,
  AddTime DATETIME DEFAULT (datetime('now','localtime')));
CREATE TABLE Nt_ReTour (Id INTEGER PRIMARY KEY AUTOINCREMENT, InfoID INTEGER, InfoTitle TEXT, Content TEXT, AddIp TEXT,
  AddTime DATETIME DEFAULT (datetime('now','localtime')));
CREATE TABLE Nt_Class (Id INTEGER PRIMARY KEY AUTOINCREMENT, FId INTEGER DEFAULT 0, ClassName TEXT, TheLoc INTEGER DEFAULT 0,
  Keywords TEXT, Description TEXT);
CREATE TABLE Nt_Type (Id INTEGER PRIMARY KEY AUTOINCREMENT, FId INTEGER DEFAULT 0, ClassName TEXT, TheLoc INTEGER DEFAULT 0,
  Keywords TEXT, Description TEXT);
CREATE TABLE Nt_Member (Id INTEGER PRIMARY KEY AUTOINCREMENT, UserName TEXT, UserPass TEXT, UserPoint INTEGER DEFAULT 0,
  Email TEXT, RegIp TEXT, AdsTitle TEXT DEFAULT '', AdsContent TEXT DEFAULT '', AdsUrl TEXT DEFAULT '', AdsShTF INTEGER DEFAULT 0,
  AddTime DATETIME DEFAULT (datetime('now','localtime')));
CREATE TABLE Nt_Admin (Id INTEGER PRIMARY KEY AUTOINCREMENT, UserName TEXT, UserPass TEXT);
-- The first administrator: admin / admin888 (the hash is the code's PwdEncrypt).
INSERT INTO Nt_Admin (UserName, UserPass) VALUES ('admin', '7fef6171469e80d32c0559f88b3772');
