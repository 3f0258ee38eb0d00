-- The test database on MariaDB: run as root with `mariadb < Students.mariadb.sql`; running it again resets the data.
DROP DATABASE IF EXISTS Students;
CREATE DATABASE Students;
CREATE USER IF NOT EXISTS 'students'@'localhost' IDENTIFIED BY 'students';
GRANT ALL PRIVILEGES ON Students.* TO 'students'@'localhost';
USE Students;

-- ClassA..ClassE: a foreign key is an int column named after its property.
CREATE TABLE ClassA (Id INT AUTO_INCREMENT PRIMARY KEY, `BOOL` BOOLEAN, `INT` INT, `STRING` VARCHAR(50), `IMAGE` BLOB, `DATETIME` DATETIME, `DECIMAL` DECIMAL(18,2), ClassBId INT, ClassBId2 INT, ClassDId INT);
CREATE TABLE ClassB (Id INT AUTO_INCREMENT PRIMARY KEY, `BOOL` BOOLEAN, `INT` INT, `STRING` VARCHAR(50), `IMAGE` BLOB, `DATETIME` DATETIME, `DECIMAL` DECIMAL(18,2), ClassBId INT);
CREATE TABLE ClassD (Id INT AUTO_INCREMENT PRIMARY KEY, `BOOL` BOOLEAN, `INT` INT, `STRING` VARCHAR(50), `IMAGE` BLOB, `DATETIME` DATETIME, `DECIMAL` DECIMAL(18,2), ClassEId INT);
CREATE TABLE ClassE (Id INT AUTO_INCREMENT PRIMARY KEY, `BOOL` BOOLEAN, `INT` INT, `STRING` VARCHAR(50), `IMAGE` BLOB, `DATETIME` DATETIME, `DECIMAL` DECIMAL(18,2), ClassDId INT);

CREATE TABLE Gender (Id INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(50), Abbreviation VARCHAR(10));
CREATE TABLE TutorLevel (Id INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(50), Abbreviation VARCHAR(10));
CREATE TABLE Tutor (Id INT AUTO_INCREMENT PRIMARY KEY, FirstName VARCHAR(50), LastName VARCHAR(50), Gender INT, TutorLevel INT);
CREATE TABLE Trimester (Id INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(50), Abbreviation VARCHAR(10), StartDate DATETIME, EndDate DATETIME);
CREATE TABLE Course (Id INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(100), Code VARCHAR(20), Description VARCHAR(200));
CREATE TABLE Teacher (Id INT AUTO_INCREMENT PRIMARY KEY, Trimester INT, Course INT, Tutor INT);
CREATE TABLE ScoreLevel (Id INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(50), Description VARCHAR(200), LowBound INT, UpBound INT);
CREATE TABLE Student (Id INT AUTO_INCREMENT PRIMARY KEY, FirstName VARCHAR(50), LastName VARCHAR(50), StudentId VARCHAR(20), Birthday DATETIME, Gender INT,
    Email VARCHAR(100), DayPhone VARCHAR(30), NightPhone VARCHAR(30), Address VARCHAR(200), Picture BLOB);
CREATE TABLE CourseSelection (Id INT AUTO_INCREMENT PRIMARY KEY, Student INT, Course INT, Trimester INT, SelectDate DATETIME, Score INT, Cancelled BOOLEAN);

-- The deepest foreign keys (past SchemaHelper.DefaultDeep) stay null.
INSERT INTO ClassB (Id, `BOOL`, `INT`, `STRING`, `DATETIME`, `DECIMAL`, ClassBId) VALUES
    (1, 1, 11, 'B1', '2013-01-01', 1.01, NULL),
    (2, 1, 12, 'BB1', '2013-01-01', 2.01, NULL);
INSERT INTO ClassA (Id, `BOOL`, `INT`, `STRING`, `DATETIME`, `DECIMAL`, ClassBId, ClassBId2, ClassDId) VALUES
    (1, 1, 10, 'A', '2013-01-01', 10.01, 1, 2, NULL);

INSERT INTO Gender VALUES (1, 'Male', 'M'), (2, 'Female', 'F');
INSERT INTO TutorLevel VALUES (1, 'Professor', 'PROF'), (2, 'Lecturer', 'LECT');
INSERT INTO Tutor VALUES (1, 'David', 'Smith', 1, 1), (2, 'Susan', 'Miller', 2, 2);
INSERT INTO Trimester VALUES (1, '2013 Spring', '13S', '2013-01-01', '2013-04-30'), (2, '2013 Fall', '13F', '2013-09-01', '2013-12-31');
INSERT INTO Course VALUES (1, 'Introduction to Programming', 'COMP 101', NULL), (2, 'Data Structures', 'COMP 102', NULL), (3, 'Calculus', 'MATH 101', NULL);
INSERT INTO Teacher VALUES (1, 1, 1, 1), (2, 1, 2, 2);
INSERT INTO ScoreLevel VALUES (1, 'A', 'Excellent', 90, 100), (2, 'B', 'Good', 80, 89), (3, 'C', 'Pass', 60, 79);

INSERT INTO Student (Id, FirstName, LastName, StudentId, Birthday, Gender) VALUES
    (1, 'Bill', 'Johnson', '300123001', '1989-03-12', 1),
    (2, 'Rachel', 'Green', '300123002', '1990-05-05', 2),
    (3, 'Monica', 'Bensen', '300123003', '1992-04-22', 2),
    (4, 'Chandler', 'Bing', '300123004', '1991-08-19', 1),
    (5, 'Joey', 'Wilson', '300123005', '1993-01-09', 1),
    (6, 'Mary', 'Bangert', '300123006', '1988-10-30', 2),
    (7, 'Phoebe', 'Buffay', '300123007', '1990-02-16', 2),
    (8, 'Bill', 'Allen', '300123008', '1992-11-02', 1),
    (9, 'Ross', 'Geller', '300123009', '1989-10-18', 1),
    (10, 'Emily', 'Waltham', '300123010', '1991-06-01', 2),
    (11, 'Janice', 'Hosenstein', '300123011', '1990-12-24', 2),
    (12, 'Gunther', 'Nelson', '300123012', '1987-07-07', 1);

INSERT INTO CourseSelection VALUES
    (1, 1, 2, 1, '2013-01-02', 1, 0),
    (2, 2, 2, 1, '2013-01-03', NULL, 0),
    (3, 9, 1, 1, '2013-01-05', 2, 0),
    (4, 6, 3, 1, '2012-12-28', NULL, 1);
