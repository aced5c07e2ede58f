-- Skill cards: CardType 0 active (queued for the weapon button), 1 passive, 2 triggered (both cast
-- as the race starts); Rarety 0 normal, 1 rare, 2 legendary. SkillID names a skill in skills.txt.
SkillCard { CardID = "card_speed_boost", CardType = 0, Rarety = 0, SkillID = "skill_speed_boost" }
SkillCard { CardID = "card_jump", CardType = 0, Rarety = 0, SkillID = "skill_jump" }
SkillCard { CardID = "card_lucky_stars", CardType = 1, Rarety = 0, SkillID = "skill_lucky_stars" }
SkillCard { CardID = "card_shield", CardType = 0, Rarety = 1, SkillID = "skill_shield" }
SkillCard { CardID = "card_golden_fleece", CardType = 1, Rarety = 2, SkillID = "skill_golden_fleece" }
