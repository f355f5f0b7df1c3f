CREATE TABLE State (State_ID INTEGER PRIMARY KEY, Nazev TEXT);
CREATE TABLE User (User_ID INTEGER PRIMARY KEY, Email TEXT);
CREATE TABLE Product (Product_ID INTEGER PRIMARY KEY, Title TEXT, Cost DECIMAL, DateTimeEnd DATETIME, State_FK INT, User_FK INT);
CREATE TABLE Bid (Bid_ID INTEGER PRIMARY KEY, Product_FK INT, Amount DECIMAL, User_FK INT, "Insert" DATETIME);
CREATE TABLE Notification (Notification_ID INTEGER PRIMARY KEY, NotificationMessage TEXT, Read BIT, "Insert" DATETIME, User_FK INT, Product_FK INT);
CREATE TABLE Message (Message_ID INTEGER PRIMARY KEY, Message1 TEXT, UserInsert_FK INT, UserRecipient_FK INT, "Insert" DATETIME, Read BIT);
CREATE TABLE Score (Score_ID INTEGER PRIMARY KEY, Stars INT, Comment TEXT, User_FK INT, UserInsert_FK INT);
CREATE TABLE FavoriteProduct (User_FK INT, Product_FK INT, PRIMARY KEY (User_FK, Product_FK));
CREATE TABLE BanedWords (BanedWord_ID INTEGER PRIMARY KEY, Word TEXT);
CREATE TABLE AspNetUsers (Id TEXT PRIMARY KEY, Email TEXT, EmailConfirmed BIT DEFAULT 0, PasswordHash TEXT, SecurityStamp TEXT, PhoneNumber TEXT,
  PhoneNumberConfirmed BIT DEFAULT 0, TwoFactorEnabled BIT DEFAULT 0, LockoutEndDateUtc DATETIME, LockoutEnabled BIT DEFAULT 0,
  AccessFailedCount INT DEFAULT 0, UserName TEXT UNIQUE);
CREATE TABLE AspNetRoles (Id TEXT PRIMARY KEY, Name TEXT UNIQUE);
CREATE TABLE AspNetUserRoles (UserId TEXT, RoleId TEXT, PRIMARY KEY (UserId, RoleId));
INSERT INTO State (State_ID, Nazev) VALUES (1, 'Aktivní'), (2, 'Konec');
INSERT INTO AspNetRoles (Id, Name) VALUES ('1', 'Admin'), ('2', 'User');
